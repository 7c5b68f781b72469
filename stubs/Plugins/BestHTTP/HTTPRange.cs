// Stand-in for BestHTTP.HTTPRange (BestHTTP asset): the Content-Range of a partial answer.
namespace BestHTTP
{
	public class HTTPRange
	{
		public long ContentLength { get; set; }
	}
}
