/*
 * Grades a result in ascending order, from POOR at 0 to EXCELLENT at 3.
 */
namespace DorneRen
{
    public enum ASRResult {
	    POOR = 0,
	    FAIR,
	    GOOD,
	    EXCELLENT
    }
}
