/*
 * Outcome of a storage call; Working, being zero, is the enum's default before a result is set.
 */
namespace RentaTix
{
    public enum RentaTixActionResult
    {
        Working = 0,
        Ok = 1,
        Error = 2
    }
}
