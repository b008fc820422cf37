/*
 * Provides a static SetDirty hook that takes an Fsm; its body is empty, so calling it changes
 * nothing.
 */
namespace HutongGames.PlayMaker {
	public class UpdateHelper {
		public static void SetDirty (Fsm fsm) {
		}
	}
}
