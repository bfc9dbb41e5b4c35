/*
 * Drives a two-footed walker whose feet are Rigidbodies moved with MovePosition on the physics
 * step. A press (StartStep) switches to the other foot and starts a step that rises, moves forward
 * along z and, after FinishStep, comes down; FixedUpdate advances this state machine and moves the
 * stepping foot. While a foot stands on a platform with a MoveOnLine component, that foot is kept
 * at its saved offset from the platform's near edge, so it rides along. After each landing the
 * code advances LevelController's platforms under each foot, raises the score, and checks for
 * over-long strides and for feet hanging over a platform's end. Losses are reported through the
 * two registered callbacks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WalkController : MonoBehaviour
{
    /// <summary>
    /// None means at rest. Up raises the foot until upMaxDistance, Move holds that height, and Down
    /// lowers the foot to 0 and lands it. The foot moves forward in every state except None.
    /// </summary>
    private enum StepState { None, Up, Move, Down }
    /// <summary>
    /// MOVING makes FixedUpdate keep checking the stride length while the walker is at rest.
    /// </summary>
    private enum PlatformState { NORMAL, MOVING, DECAYING }

    public Rigidbody leftFoot;
    public Rigidbody rightFoot;
    public Transform cameraHelper;

    /// <summary>
    /// A stride is too long when the z gap between the feet reaches this value; see CheckLongStep.
    /// </summary>
    public float maxFootDistance = 1f;
    public float moveSpeed = 1f;
    public float moveSpeedDown = 1f;
    public float upSpeed = 1f;
    public float downSpeed = 1f;
    /// <summary>
    /// Lift height at which Up turns into Move; curFootHeight is clamped to this value.
    /// </summary>
    public float upMaxDistance = 0.1f;

    [SerializeField] private AudioClip stepClip;
    [SerializeField] private GameObject rightFootFX;
    [SerializeField] private GameObject leftFootFX;

    private Transform leftLeg;
    private Transform rightLeg;
    public GameObject smokeFX;
    [Header("Width Foot")]
    [SerializeField] private float footWidth;

    /// <summary>
    /// This flag is toggled at the start of each step, so with its initial value the first step
    /// uses the right foot.
    /// </summary>
    private bool leftFootStep = true;
    private bool stepActive;
    private StepState curStepState = StepState.None;
    private PlatformState curPlatform = PlatformState.NORMAL;
    private bool toFinishStep = false;
    private float factor = 1f;
    private float curFootHeight = 0f;
    /// <summary>
    /// The y of the stepping foot when its step began; MoveFoot sets the foot's y to this plus
    /// curFootHeight.
    /// </summary>
    private float startFootHeight;
    private float curStepTime = 0f;
    public Renderer mat;
    public Material[] matLava;
    public Material[] matSetting;
    public LayerMask layerRagdoll;
    private Action onLongStepCallback, onLoseStepCallback;
    public bool isLosePlatform, isLose;

    /// <summary>
    /// Resting y of the feet, read from the left foot. Feet riding a moving platform are held at
    /// this height.
    /// </summary>
    float startPos;
    Renderer rendererPlatform;
    /// <summary>
    /// Distance along z from each foot to the near (min z) edge of its current platform. A riding
    /// foot is placed at that edge plus its offset on every physics step.
    /// </summary>
    float rightFootOffset;
    float leftFootOffset;
    float oldPosZ;
    float newPosZ;
    int stepCount = 0;
    public bool isLanded = false;

    /// <summary>
    /// True while that foot's current platform has a MoveOnLine component.
    /// </summary>
    bool isRightMove, isLeftMove;


    private void Start()
    {
        mat.material = matSetting[LevelController.Instance.ambientCount];
        StartCoroutine(DefferInit());
        // startPos keeps its default of 0 until DefferInitStart runs, 0.5 s after Start.
        Invoke("DefferInitStart", 0.5f);
    }
    public void DefferInitStart()
    {
        leftFoot.MovePosition(leftFoot.position);
        rightFoot.MovePosition(rightFoot.position);
        startPos = leftFoot.position.y;
    }
    private IEnumerator DefferInit()
    {
        yield return null;
        isLose = false;
        isLosePlatform = false;
        leftFoot.MovePosition(leftFoot.position);
        rightFoot.MovePosition(rightFoot.position);

        isLanded = false;

        // The feet's original parents are kept so SetupFootParent can reattach the feet to them.
        leftLeg = leftFoot.transform.parent;
        rightLeg = rightFoot.transform.parent;
    }

    public void SetLongStepCallback(Action onLongStep)
    {
        onLongStepCallback = onLongStep;
    }

    public void SetOnLoseStepCallback(Action onLoseStep)
    {
        onLoseStepCallback = onLoseStep;
    }

    /// <summary>
    /// Moves the stepping foot along z by moveSpeed times the step time (moveSpeedDown while in
    /// Down), e.g. a speed of 2 over a 0.02 s step moves it 0.04 units. It also sets the foot's y
    /// from the step's base height. It then records that foot's new offset from its platform, so a
    /// moving platform keeps the spot the foot reached.
    /// </summary>
    private void MoveFoot(float deltaTime, float heightOffset)
    {
        Rigidbody curFoot = leftFootStep ? leftFoot : rightFoot;
        Vector3 newPos = curFoot.position;
        float s = newPos.z + moveSpeed * deltaTime;
        if (curStepState == StepState.Down)
        {
            s = newPos.z + moveSpeedDown * deltaTime;
        }

        newPos.z = s;
        newPos.y = startFootHeight + heightOffset;

        curFoot.MovePosition(newPos);



        if (!leftFootStep)
        {
            rightFootOffset = rightFoot.position.z - GetPlatformRight().bounds.min.z;
        }
        else
        {
            leftFootOffset = leftFoot.position.z - GetPlatformLeft().bounds.min.z;
        }
    }

    /// <summary>
    /// Pins the right foot to its platform at startPos height and at its saved offset, but only
    /// when the right foot is not in mid-step: either the left foot is stepping, or no step is
    /// active.
    /// </summary>
    private void MoveFootOnPlatformRight()
    {
        if (leftFootStep)
        {
            Vector3 newPos = new Vector3(rightFoot.position.x, startPos, rightFootOffset + GetPlatformRight().bounds.min.z);

            rightFoot.MovePosition(newPos);
        }
        else
        {
            if (curStepState == StepState.None)
            {
                Vector3 newPos = new Vector3(rightFoot.position.x, startPos, rightFootOffset + GetPlatformRight().bounds.min.z);

                rightFoot.MovePosition(newPos);
            }
        }
    }
    private void MoveFootOnPlatformLeft()
    {
        if (!leftFootStep)
        {
            Vector3 newPos = new Vector3(leftFoot.position.x, startPos, leftFootOffset + GetPlatformLeft().bounds.min.z);

            leftFoot.MovePosition(newPos);
        }
        else
        {
            if (curStepState == StepState.None)
            {
                Vector3 newPos = new Vector3(leftFoot.position.x, startPos, leftFootOffset + GetPlatformLeft().bounds.min.z);

                leftFoot.MovePosition(newPos);
            }
        }
    }

    /// <summary>
    /// Presses during a step are ignored, so only one step runs at a time. Offsets are saved before
    /// the foot switches; then the new stepping foot's current y becomes the base height for the
    /// step.
    /// </summary>
    public void StartStep()
    {
        if (curStepState == StepState.None)
        {
            SetupFootPos();
            curStepState = StepState.Up;
            toFinishStep = false;

            curFootHeight = 0f;
            leftFootStep = !leftFootStep;
            startFootHeight = leftFootStep ? leftFoot.position.y : rightFoot.position.y;
        }
    }

    /// <summary>
    /// This only raises a flag, which UpdateStepState turns into Down on the next physics step. A
    /// release with no step active leaves the flag set until StartStep clears it.
    /// </summary>
    public void FinishStep()
    {
        toFinishStep = true;
        LevelController.Instance.ShowLongStep();
    }

    private void UpdateStepState(float deltaTime)
    {
        if (curStepState == StepState.Up)
        {
            curFootHeight += upSpeed * deltaTime;
            // A release during Up goes straight to Down from the height reached so far, which
            // gives a short, low step.
            if (toFinishStep)
            {
                curStepState = StepState.Down;
            }
            else if (curFootHeight >= upMaxDistance)
            {
                curFootHeight = upMaxDistance;
                curStepState = StepState.Move;
            }
        }
        else if (curStepState == StepState.Move)
        {
            if (toFinishStep)
            {
                curStepState = StepState.Down;
            }
        }
        else if (curStepState == StepState.Down)
        {
            curFootHeight -= downSpeed * deltaTime;
            // Landing: plays the step sound and records the offsets. If isLosePlatform is set and
            // god mode is off, it reports a loss; otherwise, unless isLose is set, the feet are
            // checked a frame later.
            if (curFootHeight <= 0f)
            {
                SoundManager.PlaySound(stepClip);

                curFootHeight = 0f;
                curStepState = StepState.None;
                SetupFootPos();
                if (isLosePlatform && !LevelController.Instance.isGodMode)
                {
                    onLoseStepCallback();
                }

                if (!isLose && !isLosePlatform)
                    CheckFootPosition();
            }
        }

        // This runs during every active state; a landing that has just set None skips it.
        if (curStepState != StepState.None)
        {
            CheckLongStep();
        }
    }

    /// <summary>
    /// Compares the z of both feet. For example, feet at z 2.0 and 3.1 with a maxFootDistance of 1
    /// are 1.1 apart, so the step stops at once with the foot still in the air. Unless god mode is
    /// on and if a callback is registered, the long-step callback runs and both foot effects turn
    /// on.
    /// </summary>
    private void CheckLongStep()
    {
        Vector3 curFootPos = leftFootStep ? leftFoot.position : rightFoot.position;
        Vector3 nextFootPos = (leftFootStep ? rightFoot : leftFoot).position;

        float footDistance = Mathf.Abs(nextFootPos.z - curFootPos.z);
        if (footDistance >= maxFootDistance)
        {
            curStepState = StepState.None;

            if (!LevelController.Instance.isGodMode && onLongStepCallback != null)
            {
                onLongStepCallback();
                EffectFX();
            }
        }
    }
    public void EffectFX()
    {
        rightFootFX.SetActive(true);
        leftFootFX.SetActive(true);
    }

    public void EffectFXOff()
    {
        rightFootFX.SetActive(false);
        leftFootFX.SetActive(false);
    }
    private void FixedUpdate()
    {
        if (curStepState != StepState.None)
        {
            UpdateStepState(Time.fixedDeltaTime);
            MoveFoot(Time.fixedDeltaTime, curFootHeight);
        }
        else
        {
            // At rest, a moving platform can carry one foot away from the other, so the stride
            // limit is still checked.
            if (curPlatform == PlatformState.MOVING)
            {
                CheckLongStep();
            }
        }

        // The riding feet are placed after the step update on each physics step.
        if (isRightMove)
        {
            MoveFootOnPlatformRight();

        }

        if (isLeftMove)
        {
            MoveFootOnPlatformLeft();
        }

    }

    /// <summary>
    /// Reattaches the feet to their legs and disables the feet's colliders. Each Rigidbody under
    /// this object is matched by name to one in originalDoll, takes its constraints, gravity and
    /// kinematic flags, and is tagged Ragdoll on layer 13. Bodies with no match become
    /// non-kinematic, unconstrained and free of gravity. Joints matched by name take the reference
    /// twist and swing limits. With duplicate names, FindIndex picks the first match.
    /// </summary>
    public void SetupPlayerToRagdoll(GameObject originalDoll)
    {
        SetupFootParent();

        leftFoot.GetComponent<Collider>().enabled = false;
        rightFoot.GetComponent<Collider>().enabled = false;

        var curBoneRigidbodies = this.gameObject.GetComponentsInChildren<Rigidbody>();
        var curBoneJoints = this.gameObject.GetComponentsInChildren<CharacterJoint>();

        var boneRigidbodies = originalDoll.GetComponentsInChildren<Rigidbody>();
        var boneJoints = originalDoll.GetComponentsInChildren<CharacterJoint>();

        foreach (var curRigid in curBoneRigidbodies)
        {
            int orig = Array.FindIndex(boneRigidbodies, tRigid => tRigid.name == curRigid.name);
            if (orig != -1)
            {
                Rigidbody targetRigid = boneRigidbodies[orig];
                curRigid.constraints = targetRigid.constraints;
                curRigid.useGravity = targetRigid.useGravity;
                curRigid.isKinematic = targetRigid.isKinematic;
                curRigid.tag = "Ragdoll";
                curRigid.gameObject.layer = 13;
            }
            else
            {
                curRigid.constraints = RigidbodyConstraints.None;
                curRigid.isKinematic = false;
                curRigid.useGravity = false;
            }
        }
        foreach (var curJoint in curBoneJoints)
        {
            int index = Array.FindIndex(boneJoints, tJoint => tJoint.name == curJoint.name);
            if (index != -1)
            {
                var targetJoint = boneJoints[index];
                curJoint.twistLimitSpring = targetJoint.twistLimitSpring;
                curJoint.highTwistLimit = targetJoint.highTwistLimit;
                curJoint.lowTwistLimit = targetJoint.lowTwistLimit;
                curJoint.swingLimitSpring = targetJoint.swingLimitSpring;
                curJoint.swing1Limit = targetJoint.swing1Limit;
                curJoint.swing2Limit = targetJoint.swing2Limit;
            }
        }
    }


    /// <summary>
    /// The current and next platform for each side come from LevelController, with true meaning the
    /// right side; Renderer bounds are a world-space box.
    /// </summary>
    private Renderer GetPlatformLeft()
    {
        return LevelController.Instance.GetCurrentPlatform(false).GetComponent<Renderer>();
    }

    private Renderer GetNextPlatformLeft()
    {

        return LevelController.Instance.GetNextPlatform(false).GetComponent<Renderer>();
    }


    private Renderer GetPlatformRight()
    {
        return LevelController.Instance.GetCurrentPlatform(true).GetComponent<Renderer>();
    }

    private Renderer GetNextPlatformRight()
    {
        return LevelController.Instance.GetNextPlatform(true).GetComponent<Renderer>();
    }

    private void CheckFootPosition()
    {
        StartCoroutine(CheckFootDelay());
    }

    /// <summary>
    /// Waits one frame after the landing, then marks the walker as landed and updates its platforms
    /// and score. Unless god mode is on, a foot that has not reached the next platform but whose
    /// front (z plus footWidth) passes the end of its current platform sets isLose, shows that
    /// foot's effect and calls the long-step callback. Example: the platform ends at 10, the next
    /// starts at 12, and footWidth is 0.3; a foot at 9.8 reaches 10.1 and loses, while one at 9.6
    /// does not.
    /// </summary>
    private IEnumerator CheckFootDelay()
    {
        yield return null;

        // In this class isLanded is only set true here. Until the first landing, CheckFootPlatform
        // awards no score.
        isLanded = true;
        CheckFootPlatform();

        float curLeftFootPos = leftFoot.position.z;
        float curRightFootPos = rightFoot.position.z;



        if (!LevelController.Instance.isGodMode)
        {
            if (curLeftFootPos < GetNextPlatformLeft().bounds.min.z)
            {
                if (curLeftFootPos + footWidth > GetPlatformLeft().bounds.max.z)
                {
                    isLose = true;
                    leftFootFX.SetActive(true);
                    onLongStepCallback();
                }
            }

            if (curRightFootPos < GetNextPlatformRight().bounds.min.z)
            {
                if (curRightFootPos + footWidth > GetPlatformRight().bounds.max.z)
                {
                    isLose = true;
                    rightFootFX.SetActive(true);
                    onLongStepCallback();
                }
            }
        }
    }

    /// <summary>
    /// For each foot, advances LevelController's platform on that side while the foot lies beyond
    /// the next platform's near edge, capped at 999 advances, so one step can pass several
    /// platforms. After the first landing, the score rises once per call in which any advance
    /// happened, however many platforms were passed.
    /// </summary>
    public void CheckFootPlatform()
    {
        float curLeftFootPos = leftFoot.position.z;
        float curRightFootPos = rightFoot.position.z;

        bool isMove = false;
        int i = 0;
        while (curLeftFootPos > GetNextPlatformLeft().bounds.min.z && i < 999)
        {
            LevelController.Instance.SetNextPlatform(false);
            isMove = true;
            i++;
        }
        i = 0;
        while (curRightFootPos > GetNextPlatformRight().bounds.min.z && i < 999)
        {
            LevelController.Instance.SetNextPlatform(true);
            isMove = true;
            i++;
        }

        if (isLanded && isMove)
            LevelController.Instance.UpScore();



        // Runs when a foot moved on or when either side is not riding. A MoveOnLine component on a
        // current platform sets MOVING and that side's riding flag, and the offsets are saved for
        // the new platforms.
        if (!isRightMove || !isLeftMove || isMove)
        {
            if (GetPlatformLeft().GetComponent<MoveOnLine>())
            {
                curPlatform = PlatformState.MOVING;
                isLeftMove = true;
            }
            if (GetPlatformRight().GetComponent<MoveOnLine>())
            {
                curPlatform = PlatformState.MOVING;
                isRightMove = true;
            }

            SetupFootPos();

            if (!isRightMove || !isLeftMove)
            {
                // NORMAL is restored only when neither side is riding.
                if (!isRightMove && !isLeftMove)
                {
                    curPlatform = PlatformState.NORMAL;
                }
            }
        }
        // A side whose current platform has no MoveOnLine component stops riding.
        if (isRightMove && !LevelController.Instance.GetCurrentPlatform(true).GetComponent<MoveOnLine>())
        {
            isRightMove = false;
        }
        if (isLeftMove && !LevelController.Instance.GetCurrentPlatform(false).GetComponent<MoveOnLine>())
        {
            isLeftMove = false;
        }
    }

    /// <summary>
    /// Records each foot's distance from its platform's near edge, e.g. a foot at z 5.4 on a
    /// platform starting at 5.0 gets 0.4.
    /// </summary>
    private void SetupFootPos()
    {

        rightFootOffset = rightFoot.position.z - GetPlatformRight().bounds.min.z;
        leftFootOffset = leftFoot.position.z - GetPlatformLeft().bounds.min.z;
    }

    private void SetupFootParent()
    {
        leftFoot.transform.parent = leftLeg;
        rightFoot.transform.parent = rightLeg;
        // The feet's current positions are issued again after the reparenting.
        leftFoot.MovePosition(leftFoot.position);
        rightFoot.MovePosition(rightFoot.position);
    }
}
