namespace TordeRel {
    /// <summary>
    /// Whether the cheat panel may be opened here, and whether it is open.
    /// </summary>
    public class Cheat : SingletonMonoBehaviour<Cheat> {
        public bool allowGui;

        public bool isGuiVisible {
            get { return CheatGui.CheatGui.DoesInstanceExist() && CheatGui.CheatGui.Instance.enabled; }
        }
    }
}
