/*
 * Marker attribute for methods that draw their own GUI content.
 */
namespace TordeRel.CheatGui {
    [System.AttributeUsage(System.AttributeTargets.Method)]
    public class CheatGuiCustomContent : System.Attribute {
    }
}
