/*
 * Each call forwards the fabric's notice to the affair or action, together with the resolved scene
 * and the given time.
 */
namespace ComponentEngine
{
    /// <summary>
    /// 把单位织布（Fabric）的开始/挤掉/结束通知转交给事务或动作本身
    /// </summary>
    public class DomeActionCallBack
    {
        private DomeSceneCore scene;

        /// <summary>
        /// unit 为织布所属单位（通知直接交给事务/动作，它们自带 actor）
        /// </summary>
        public DomeActionCallBack(DomeUnitCore unit, DomeSceneCore scene)
        {
            this.scene = scene;
        }

        private DomeSceneCore Scene
        {
            // A null scene falls back to DomeSceneCore.Instance. This is resolved on every call,
            // so an instance set later is still picked up.
            get { return scene != null ? scene : DomeSceneCore.Instance; }
        }

        public void AffairStarted(uint now, AffairBase affair)
        {
            affair.Start(Scene, now);
        }

        public void AffairSqueezed(uint now, AffairBase affair, bool delayed)
        {
            // The delayed flag and the time are passed through unchanged.
            affair.Squeeze(Scene, now, delayed);
        }

        public void AffairFinished(uint now, AffairBase affair, bool delayed)
        {
            affair.Finish(Scene, now, delayed);
        }

        public void ActionStarted(uint now, ActionBase action)
        {
            action.Start(Scene, now);
        }

        public void ActionSqueezed(uint now, ActionBase action, bool delayed)
        {
            action.Squeeze(Scene, now, delayed);
        }

        public void ActionFinished(uint now, ActionBase action, bool delayed)
        {
            action.Finish(Scene, now, delayed);
        }
    }
}
