/*
 * Result holder that an implementation fills in when an operation finishes.
 */
namespace RentaTix
{
    public class Async_Call
    {
		public RentaTixActionResult result;
	}
}
