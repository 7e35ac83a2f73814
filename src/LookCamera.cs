/*
 * Turns a head bone toward the main camera after animation has posed it each frame, keeping the
 * turn within MaxRota degrees of the animated yaw and blending it in only after the animator has
 * stayed in its idle state for delayTime seconds. Start records the head's starting local pose in
 * a Particle, LateUpdate writes the blended rotation back to that same head transform, and
 * OnDisable and OnValidate put the recorded local pose back.
 */
using UnityEngine;

public class LookCamera : MonoBehaviour
{
    public Transform head;
    public Transform m_camera;
    Particle m_Particle;

    public float RotateSpeed = .05f;
    public float MaxRota = 45;
    public Vector2 rightAngles = new Vector2(0, 180);
    Quaternion lastQua;
    Quaternion realQua;

    Animator animator;
    public string idleStateName = "idle";
    [Range(0, 1)]
    public float combineValue;
    public float delayTime = .5f;
    public bool isLog;

    /// <summary>
    /// Seconds spent in the idle state so far; reset to zero whenever another state plays.
    /// </summary>
    float mIdleTime = 0;

    /// <summary>
    /// Euler offset in degrees added to the computed look rotation before the yaw limit is checked.
    /// </summary>
    public Vector3 front;
    Quaternion lastRota;

    void Start()
    {
        if (m_camera == null)
        {
            m_camera = Camera.main.transform;
        }

        if (animator == null)
        {
            animator = GetComponent<Animator>();
        }

        if (animator == null)
        {
            Debug.LogWarning("animator == null !");
        }

        lastQua = head.rotation;
        realQua = head.rotation;

        // Only the head gets a Particle, and LateUpdate does nothing until this has run.
        AppendParticles(head, -1, 0);
    }

    /// <summary>
    /// Runs after the Animator has posed the bones, so head.rotation here is this frame's animated
    /// pose.
    /// </summary>
    void LateUpdate()
    {
        if (head == null || m_camera == null || m_Particle == null)
        {
            return;
        }

        float valueC = combineValue;
        if (animator != null)
        {
            // valueC stays 0 until delayTime seconds of idle build up; with delayTime 0.5 at 60
            // fps, about 30 idle frames pass before combineValue applies.
            if (animator.GetCurrentAnimatorStateInfo(0).IsName(idleStateName))
            {
                if (mIdleTime < delayTime)
                {
                    mIdleTime += Time.deltaTime;
                    valueC = 0;
                }
                else
                {
                    valueC = combineValue;
                }
            }
            else
            {
                mIdleTime = 0;
                valueC = 0;
            }

        }

        // Update Head rotation
        if (m_Particle.m_Transform != null)
        {
            Vector3 targetPos = m_camera.position;

            // A Slerp with t = 1 returns the target rotation itself: the head looking from its own
            // position to the camera.
            Quaternion outQua = Quaternion.Slerp(head.rotation, Quaternion.LookRotation(targetPos - head.position), 1);
            outQua = Quaternion.Euler(outQua.eulerAngles + front);


            //将头转过头背后是错误的情况修正回正确朝向
            if (Mathf.Abs(Mathf.DeltaAngle(head.rotation.eulerAngles.y, outQua.eulerAngles.y)) > MaxRota)
            {
                // When the look yaw is more than MaxRota from the animated yaw, the yaw is set to
                // the animated yaw plus or minus MaxRota; s is +1 when the head yaw lies in
                // [rightAngles.x, rightAngles.y), else -1. With head yaw 90 and MaxRota 45 the new
                // yaw is 135.
                int s = -1;
                if (head.rotation.eulerAngles.y >= rightAngles.x)
                {
                    if (head.rotation.eulerAngles.y < rightAngles.y)
                    {
                        s = 1;
                    }
                }

                float y = head.rotation.eulerAngles.y + MaxRota * s;
                outQua = Quaternion.Euler(outQua.eulerAngles.x, y, outQua.eulerAngles.z);
            }


            if (animator != null && animator.enabled)
            {
                Vector3 add = Vector3.zero;
                // add is how far the animation turned the head since last frame; adding it to
                // lastQua keeps the smoothed rotation moving with the animation.
                add += head.rotation.eulerAngles - realQua.eulerAngles;
                realQua = head.rotation;

                lastQua = Quaternion.Euler(lastQua.eulerAngles + add);
                // valueC sets how much of the camera-facing rotation replaces the animated one;
                // lastQua then moves RotateSpeed of the way there, 5% at the default 0.05, and the
                // step is per frame, not scaled by time.
                outQua = Quaternion.Lerp(head.rotation, outQua, valueC);
                lastQua = Quaternion.Lerp(lastQua, outQua, RotateSpeed);

                m_Particle.m_Transform.rotation = lastQua;
            }

            if (isLog)
            {
                Debug.Log("Head AnglesY = " + head.rotation.eulerAngles.y + "  Set Rotation = " + lastQua.eulerAngles);
            }
        }
    }

    void OnDisable()
    {
        InitTransforms();
    }

    void OnValidate()
    {
        InitTransforms();
    }

    void InitTransforms()
    {
        if (m_Particle == null) { return; }
        m_Particle.m_Transform.localPosition = m_Particle.m_InitLocalPosition;
        m_Particle.m_Transform.localRotation = m_Particle.m_InitLocalRotation;
    }

    class Particle
    {
        public Transform m_Transform;
        public float m_BoneLength;

        public Vector3 m_Position = Vector3.zero;
        public Vector3 m_PrevPosition = Vector3.zero;
        public Vector3 m_InitLocalPosition = Vector3.zero;
        public Quaternion m_InitLocalRotation = Quaternion.identity;
    }

    void AppendParticles(Transform b, int parentIndex, float boneLength)
    {
        m_Particle = new Particle();
        m_Particle.m_Transform = b;
        if (b != null)
        {
            m_Particle.m_Position = m_Particle.m_PrevPosition = b.position;
            m_Particle.m_InitLocalPosition = b.localPosition;
            m_Particle.m_InitLocalRotation = b.localRotation;
        }
    }
}
