/*
 * Result holder for reads, carrying the bytes read with their result.
 */
namespace RentaTix
{
    public class Async_Get
    {
		public byte[] bytes;

		public RentaTixActionResult result;
	}
}
