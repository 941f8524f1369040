/*
 * Holds the battle debug toggles as UniRx reactive booleans and ties them to a row of UI buttons.
 * Awake lets the first instance claim the static s_instance and run Init. Init subscribes each
 * flag so its button turns green when the flag is true and white when it is false, then connects
 * each button's click to a handler. Most handlers flip their flag, but the self-defeat and
 * turn-skip handlers only set theirs to true. The flags are public, so other code can read or
 * observe them through s_instance.
 */
namespace Battle.Script.DebugGame
{
    using UnityEngine;
    using UnityEngine.EventSystems;
    using UnityEngine.UI;
    using UniRx;
    using System;
    using Battle.Script.Units;

    /// <summary>
    /// BattleDebug
    /// </summary>
    public class BattleDebug_Config : MonoBehaviour
    {
        /// <summary>
        /// Set by the first instance to run Awake; a later instance removes its own component
        /// instead of replacing this reference.
        /// </summary>
        public static BattleDebug_Config s_instance;

        /// <summary>
        /// Indexed by position: 0–4 are the turn, skill and zero-damage toggles, 5 is self-defeat,
        /// 6–7 are lane and map, 8–10 are ally model, enemy model and canvas, 11 is turn skip and
        /// 12 is damage 9999. The array needs at least 13 entries before Init runs.
        /// </summary>
        public Button[] _ButtonImgs;

        public ReactiveProperty<bool> Is_AllyTurn;
        public ReactiveProperty<bool> Is_EnemyTurn;
        public ReactiveProperty<bool> Is_ActiveSkillOn;
        public ReactiveProperty<bool> Is_SpecialSkillOn;
        public ReactiveProperty<bool> Is_DmgZerolOn;

        /// <summary>
        /// Only set to true by its button; nothing in this class sets it back to false.
        /// </summary>
        public ReactiveProperty<bool> Is_SelfDefeat;

        public ReactiveProperty<bool> Is_ActiveLane;
        public ReactiveProperty<bool> Is_Map;

        public ReactiveProperty<bool> Is_AllyModel;
        public ReactiveProperty<bool> Is_EnemModel;
        public ReactiveProperty<bool> Is_Canvas;

        public ReactiveProperty<bool> Is_TurnSkip;

        public ReactiveProperty<bool> Is_Dmg9999;


        /// <summary>
        /// Creates every flag up front so they exist before Awake calls Init. The lane, map, model
        /// and canvas flags start true and the rest start false.
        /// </summary>
        public BattleDebug_Config() {
            Is_AllyTurn = new ReactiveProperty<bool>(false);
            Is_EnemyTurn = new ReactiveProperty<bool>(false);
            Is_ActiveSkillOn = new ReactiveProperty<bool>(false);
            Is_SpecialSkillOn = new ReactiveProperty<bool>(false);
            Is_DmgZerolOn = new ReactiveProperty<bool>(false);

            Is_SelfDefeat = new ReactiveProperty<bool>(false);

            Is_ActiveLane = new ReactiveProperty<bool>(true);
            Is_Map = new ReactiveProperty<bool>(true);

            Is_AllyModel = new ReactiveProperty<bool>(true);
            Is_EnemModel = new ReactiveProperty<bool>(true);
            Is_Canvas = new ReactiveProperty<bool>(true);

            Is_TurnSkip = new ReactiveProperty<bool>(false);

            Is_Dmg9999 = new ReactiveProperty<bool>(false);
        }

        private void Init()
        {
            // White marks an off flag and green an on flag.
            Color colorOff = new Color(1f, 1f, 1f, 1f);
            Color colorOn = new Color(0f, 1f, 0f, 1f);

            // A UniRx ReactiveProperty pushes its current value to a new subscriber, so each
            // button gets its starting color here and is updated again on later changes.
            Is_AllyTurn.Subscribe(a =>
            {
                _ButtonImgs[0].image.color = a ? colorOn : colorOff;
            });
            Is_EnemyTurn.Subscribe(a =>
            {
                _ButtonImgs[1].image.color = a ? colorOn : colorOff;
            });
            Is_ActiveSkillOn.Subscribe(a =>
            {
                _ButtonImgs[2].image.color = a ? colorOn : colorOff;
            });
            Is_SpecialSkillOn.Subscribe(a =>
            {
                _ButtonImgs[3].image.color = a ? colorOn : colorOff;
            });
            Is_DmgZerolOn.Subscribe(a =>
            {
                _ButtonImgs[4].image.color = a ? colorOn : colorOff;
            });

            // Button 5 has no color subscription, so the self-defeat button keeps whatever color
            // it already has.
            Is_ActiveLane.Subscribe(a =>
            {
                _ButtonImgs[6].image.color = a ? colorOn : colorOff;
            });
            Is_Map.Subscribe(a =>
            {
                _ButtonImgs[7].image.color = a ? colorOn : colorOff;
            });

            Is_AllyModel.Subscribe(a =>
            {
                _ButtonImgs[8].image.color = a ? colorOn : colorOff;
            });
            Is_EnemModel.Subscribe(a =>
            {
                _ButtonImgs[9].image.color = a ? colorOn : colorOff;
            });
            Is_Canvas.Subscribe(a =>
            {
                _ButtonImgs[10].image.color = a ? colorOn : colorOff;
            });

            Is_TurnSkip.Subscribe(a =>
            {
                _ButtonImgs[11].image.color = a ? colorOn : colorOff;
            });

            Is_Dmg9999.Subscribe(a =>
            {
                _ButtonImgs[12].image.color = a ? colorOn : colorOff;
            });

            // Init only runs for the instance that claims s_instance, so this class adds one
            // handler to each button.
            _ButtonImgs[0].onClick.AddListener(OnClickAllyTurn);
            _ButtonImgs[1].onClick.AddListener(OnClickEnemyTurn);
            _ButtonImgs[2].onClick.AddListener(OnClickActiveSkillOn);
            _ButtonImgs[3].onClick.AddListener(OnClickSpecialSkillOn);
            _ButtonImgs[4].onClick.AddListener(OnClickDmgZeroOn);
            _ButtonImgs[5].onClick.AddListener(OnClickSelfDefeatOn);
            _ButtonImgs[6].onClick.AddListener(OnClickActiveLaneOn);
            _ButtonImgs[7].onClick.AddListener(OnClickMapOn);
            _ButtonImgs[8].onClick.AddListener(OnClickAllyModelOn);
            _ButtonImgs[9].onClick.AddListener(OnClickEnemModelOn);
            _ButtonImgs[10].onClick.AddListener(OnClickCanvasOn);
            _ButtonImgs[11].onClick.AddListener(OnClickTurnSkipOn);
            _ButtonImgs[12].onClick.AddListener(OnClickDmg9999On);
        }

        #region Active
        private void OnClickAllyTurn()
        {
            Is_AllyTurn.Value = !Is_AllyTurn.Value;
        }

        private void OnClickEnemyTurn()
        {
            Is_EnemyTurn.Value = !Is_EnemyTurn.Value;
        }

        private void OnClickActiveSkillOn()
        {
            Is_ActiveSkillOn.Value = !Is_ActiveSkillOn.Value;
        }

        private void OnClickSpecialSkillOn()
        {
            Is_SpecialSkillOn.Value = !Is_SpecialSkillOn.Value;
        }

        private void OnClickDmgZeroOn()
        {
            Is_DmgZerolOn.Value = !Is_DmgZerolOn.Value;
        }

        /// <summary>
        /// Sets the flag rather than toggling it. Repeated clicks leave it true, and a
        /// ReactiveProperty given an unchanged value does not notify again by default.
        /// </summary>
        private void OnClickSelfDefeatOn()
        {
            Is_SelfDefeat.Value = true;
        }

        private void OnClickActiveLaneOn()
        {
            Is_ActiveLane.Value = !Is_ActiveLane.Value;
        }

        private void OnClickMapOn()
        {
            Is_Map.Value = !Is_Map.Value;
        }

        private void OnClickAllyModelOn()
        {
            Is_AllyModel.Value = !Is_AllyModel.Value;
        }

        private void OnClickEnemModelOn()
        {
            Is_EnemModel.Value = !Is_EnemModel.Value;
        }

        private void OnClickCanvasOn()
        {
            Is_Canvas.Value = !Is_Canvas.Value;
        }

        /// <summary>
        /// Like self-defeat, this only sets the flag to true; this class never sets it back to
        /// false.
        /// </summary>
        private void OnClickTurnSkipOn()
        {
            Is_TurnSkip.Value = true;
        }

        private void OnClickDmg9999On()
        {
            Is_Dmg9999.Value = !Is_Dmg9999.Value;
        }
        #endregion

        /// <summary>
        /// Keeps one active config. The first instance stores itself and wires the UI, while a
        /// later one calls Destroy(this), which removes only this component and leaves its
        /// GameObject in place.
        /// </summary>
        private void Awake()
        {
            if (s_instance == null)
            {
                s_instance = this;

                Init();
            }
            else
            {
                Destroy(this);
            }
        }

        /// <summary>
        /// A private method with no parameters, separate from the inherited Object.Destroy(Object)
        /// called in Awake. It clears only the ally and enemy turn flags.
        /// </summary>
        private void Destroy()
        {
            Is_AllyTurn = null;
            Is_EnemyTurn = null;
        }
    }
}
