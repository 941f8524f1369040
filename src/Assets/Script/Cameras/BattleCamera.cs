/*
 * Holds the battle scene's cameras behind one static instance. It switches the fixed 3D, victory
 * and 2D cameras on and off, and it builds a special camera rig and a white-out effect from asset
 * bundles in coroutines. CreateSpecialCamera must finish before IsActiveSpecialCamera,
 * SpecialCameraTrg or WhiteOutWait are used, because it fills the rig fields and links the rig's
 * hit timing to WhiteOutTiming. WhiteOutWait then yields frames until that hit fires. SetAnimation
 * adds camera animation requests to a queue.
 */
using UnityEngine;

namespace Battle.Script.Cameras
{

    public class BattleCamera : MonoBehaviour
    {
        [SerializeField]
        private Camera m_i3DCamera = null;

        [SerializeField]
        private Camera m_i3DVictoryCamera = null;

        [SerializeField]
        private Camera m_2DCamera = null;

        // カメラワーク
        private GameObject m_SpecialCameraParent = null;
        private Camera m_SpecialCamera = null;
        private Animator m_SpecialAnim = null;
        private GameObject m_WhiteOut = null;
        public GameObject WhiteOut { get { return m_WhiteOut; } }

        /// <summary>
        /// Timing component on the instantiated rig; its hit action is pointed at WhiteOutTiming so
        /// the rig's animation can end WhiteOutWait.
        /// </summary>
        private BATTLEMAIN.EffectAnimTiming m_Timing = null;
        public BATTLEMAIN.EffectAnimTiming Timing { get { return m_Timing; } }

        private Animator m_Anim = null;
        public string[] m_AnimNames;
        private int m_AnimHash = 0;
        /// <summary>
        /// First-in, first-out list of requested camera animations; SetAnimation appends to it.
        /// </summary>
        System.Collections.Generic.Queue<CAMERA_ANIM> m_AnimationList = new System.Collections.Generic.Queue<CAMERA_ANIM>();

        private static BattleCamera m_Instance = null;

        /// <summary>
        /// Set by WhiteOutTiming and cleared at the start of each WhiteOutWait.
        /// </summary>
        bool m_IsWhiteOut = false;

        public static BattleCamera Instance()
        {
            return m_Instance;
        }

        public void Initialize()
        {
            m_AnimHash = Animator.StringToHash("Base Layer.None");
            m_Anim = GetComponent<Animator>();

            m_AnimNames = new string[]
            {
                "None",
                "Damage_Length",
                "Damage_Side",
                "MoveAtk"
            };
        }

        void OnDestroy()
        {
            m_WhiteOut = null;
            m_SpecialCamera = null;
            // Clears the static reference only when this object owns it, so destroying a rejected
            // duplicate leaves the live instance reachable.
            if (m_Instance == this)
            {
                m_Instance = null;
            }
        }

        /// <summary>
        /// Destroys only the Camera component of the special rig; the rig's root object and its
        /// Animator stay in the scene.
        /// </summary>
        public void DestroyProcess()
        {
            //何かカメラワーク発生中ならここで消す
            Destroy(m_SpecialCamera);
        }

        public void SetAnimation(CAMERA_ANIM anim)
        {
            m_AnimationList.Enqueue(anim);
        }

        public void SetDmgAnimation(Battle.Script.Units.ATTACK attack)
        {
            // The attack argument is not consulted; every call queues the side damage move.
            SetAnimation(CAMERA_ANIM.DMG_SIDE);
        }
        public void SetPos(Vector3 pos)
        {
            m_i3DCamera.transform.position = pos;
        }

        public void IsActive3DCamera(bool Is)
        {
            m_i3DCamera.gameObject.SetActive(Is);
        }

        public void IsActiveVictoryCamera(bool Is)
        {
            m_i3DVictoryCamera.gameObject.SetActive(Is);
        }

        public void IsActive2DCamera(bool Is)
        {
            m_2DCamera.gameObject.SetActive(Is);
        }

        public void IsActiveSpecialCamera(bool Is)
        {
            // Both the rig root and its camera child are toggled; before CreateSpecialCamera
            // succeeds both fields are null and this throws NullReferenceException.
            m_SpecialCameraParent.SetActive(Is);
            m_SpecialCamera.gameObject.SetActive(Is);
        }

        /// <summary>
        /// どの演出を再生するか
        /// </summary>
        public void SpecialCameraTrg(int trg)
        {
            // The integer parameter drives the rig Animator's transitions, so the value picks
            // which performance plays; the rig must already exist.
            m_SpecialAnim.SetInteger("move_trg", trg);
        }

        /// <summary>
        /// スペシャルカメラ作成
        /// </summary>
        public System.Collections.IEnumerator CreateSpecialCamera()
        {
            var res = new ResourceManager();

            // Starts loading CamDeath from the special_p_public bundle; the loop below then yields
            // one frame at a time until loading ends.
            if (res.LoadResourceAsync("special_p_public", "CamDeath", 0, true))
            {
                while (res.IsLoading())
                {
                    yield return null;
                }
                GameObject parent = res.UpdateAssetResource();
                if (parent != null)
                {
                    var obj = Instantiate(parent);

                    m_SpecialCameraParent = obj;

                    // The rig's camera must be its first child, and the Animator and timing
                    // components must sit on the root.
                    m_SpecialCamera = obj.transform.GetChild(0).GetComponent<Camera>();

                    m_SpecialAnim = obj.GetComponent<Animator>();

                    m_Timing = obj.GetComponent<BATTLEMAIN.EffectAnimTiming>();
                    // Routes the rig's hit event to WhiteOutTiming, which is what releases
                    // WhiteOutWait.
                    m_Timing.m_HitAction = WhiteOutTiming;

                    // One bit per layer index: if SpecialPerform is layer 9 the mask is 1 << 9 =
                    // 512, so this camera draws only that layer.
                    m_SpecialCamera.cullingMask = (1 << LayerMask.NameToLayer("SpecialPerform"));

                    // The rig starts hidden and is shown later through IsActiveSpecialCamera.
                    IsActiveSpecialCamera(false);
                }
            }
            // Runs whether or not the load began, after the prefab has already been cloned.
            res.ReleaseResource();
            res.Finalization();
            res = null;
        }

        public System.Collections.IEnumerator CreateSpecialWhiteOut()
        {
            var res = new ResourceManager();
            if (res.LoadResourceAsync("special_p_public", "White", 0, true))
            {
                while (res.IsLoading())
                {
                    yield return null;
                }
                // The loaded asset is stored as is, not instantiated, so WhiteOut exposes the
                // asset object itself.
                var obj = res.UpdateAssetResource();
                if (obj != null)
                {
                    var particles = obj.GetComponentsInChildrenWithoutSelf<ParticleSystem>();
                    for(int i = 0; i < particles.Length; i++)
                    {
                        var shader = particles[i].GetComponent<Renderer>().sharedMaterial.shader;
                        // Replaces each particle material's shader with the one Shader.Find
                        // returns for the same name; because sharedMaterial is edited, every
                        // renderer using that material is affected.
                        particles[i].GetComponent<Renderer>().sharedMaterial.shader = Shader.Find(shader.name);
                    }
                    m_WhiteOut = obj;
                }
            }
            res.ReleaseResource();
            res.Finalization();
            res = null;

        }

        public System.Collections.IEnumerator WhiteOutWait()
        {
            // The flag is cleared on entry, so a hit that fired before this coroutine started is
            // ignored; if the rig was never built, nothing sets the flag and the wait does not
            // end.
            m_IsWhiteOut = false;
            while (!m_IsWhiteOut)
            {
                yield return null;
            }
            

        }

        void WhiteOutTiming()
        {
            m_IsWhiteOut = true;
        }

        void Awake()
        {
            // The first instance to wake becomes the singleton; a later one removes only this
            // component, and its GameObject stays alive.
            if (m_Instance == null)
            {
                m_Instance = this;
                return;
            }
            Destroy(this);
        }

    }

}
