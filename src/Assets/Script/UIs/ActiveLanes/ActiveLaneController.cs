/*
 * Links the lane model and view to the skill effects. Init creates the model and finds the view on
 * the same GameObject, and it must run before ViewSetting. ViewSetting then subscribes to
 * active-effect events so SPEED changes update the unit's lane multiplier.
 */
using Battle.Script.SkillEffects;
using UnityEngine;

namespace Battle.Script.UIs.ActiveLanes
{
    public class ActiveLaneController : MonoBehaviour
    {
        private ActiveLaneView m_View;
        public ActiveLaneModel Model { get; set; }
        public ActiveLaneView View { get { return m_View; } }

        public void Init()
        {
            Model = new ActiveLaneModel();
            m_View = GetComponent<ActiveLaneView>();
        }

        public void ViewSetting()
        {
            m_View.Init(Model);

            var manager = Skills.SkillActivateManager.Instance();
            manager.Effects.OnActiveEvent += OnActiveEvent;
        }

        private void OnActiveEvent(ActiveEventArgs e)
        {
            if (e.Effect.BuffStatus != Skills.BUFF_STATUS.SPEED)
            {
                return;
            }

            // Recomputes from the whole Active list, which already reflects the change. A total of
            // +20 gives 1.2 and −30 gives 0.7.
            float scale = e.Effects.GetTotalCurrent(e.Effect.Receiver, Skills.BUFF_STATUS.SPEED) * 0.01f + 1;
            Model.ChangeCorrect(e.Effect.Receiver, scale);
        }

        private void OnDestroy()
        {
            var manager = Skills.SkillActivateManager.Instance();
            // Unsubscribes so the shared effect list no longer calls into a destroyed controller.
            manager.Effects.OnActiveEvent -= OnActiveEvent;
        }
    }
}
