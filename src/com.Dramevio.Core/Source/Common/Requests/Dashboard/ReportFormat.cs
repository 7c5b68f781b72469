/*
 * Report file formats: None is 0, then pdf is 1 and xls is 2.
 */
namespace Dramevio.Common.Requests.Dashboard
{
    public enum ReportFormat
    {
        None = 0,
        pdf,
        xls,
    }
}
