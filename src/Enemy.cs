/*
 * Controls an enemy that moves with a NavMeshAgent and an Animator. Each Update it either wanders
 * to random NavMesh points (running, not an attacker) or chases the player from GamePlay.instance
 * and starts attacking within 2.2 units (running attacker). A separate slow-walk mode is switched
 * on and off every 20 seconds. AttackRun starts running and Dead stops it, hiding the object 5
 * seconds later. It also builds up a fall speed off the ground, swaps the renderer material for
 * x-ray, and reveals hidden body-part objects on request.
 */
using UnityEngine;
using UnityEngine.AI;

[RequireComponent(typeof(DamageManager))]
[RequireComponent(typeof(CharacterController))]
public class Enemy : MonoBehaviour {

    /// <summary>
    /// Grows more negative by 90 * GravityMult per second while not grounded, and is copied into
    /// moveDirection.y each frame.
    /// </summary>
    float fallvelocity; // Right Velocity
    Vector3 moveDirection; // Right Velocity

    /// <summary>
    /// Defaults to this object's transform in Start; the Animator is read from it, so the animator
    /// may sit on another object.
    /// </summary>
    public Transform Myself;

    public AudioClip[] footstepSound;
    public Vector3 targetPosition;
    /// <summary>
    /// Seconds left before the running wander picks a new target; reset to a whole 5 or 6 because
    /// integer Random.Range excludes the upper bound.
    /// </summary>
    public float timethink;
    /// <summary>
    /// Same countdown for the slow walk, reset to a whole 10 to 14.
    /// </summary>
    public float timethink2;
    /// <summary>
    /// Time spent in the running wander; at 20 seconds the enemy stops running.
    /// </summary>
    float timeAgainStop;
    /// <summary>
    /// Drives the 20-second on/off cycle of isWalkAtStart.
    /// </summary>
    float timeAgainStop2;
    CharacterController characterController;
    Animator animator;
    NavMeshAgent nvAgent;

    public bool isRunning ;
    public bool isWalkAtStart ;
    public bool isAttacker ;
    public bool isAlwayesIdle ;
    [HideInInspector]
    public bool isDead;
    [Header("Materials")]
    public Renderer m_rend;
    private Material m_mat;
    public Material XRay_Material;

    [Header("Parts")]
    public GameObject headObjct;
    public GameObject heartObjct;
    public GameObject lungObjct;
    [HideInInspector]
    public bool isHeartAct;
    [HideInInspector]
    public bool isHeadAct;
    [HideInInspector]
    public bool isLungAct;
    [Header("Audio")]
    public AudioClip deathSound;
    public AudioClip attackSound;
    private AudioSource MyAudioS;

    /// <summary>
    /// Awake runs before any Start, so all body parts start hidden until ActiveBodyParts shows
    /// them.
    /// </summary>
    void Awake()
    {
        headObjct.SetActive(false);
        heartObjct.SetActive(false);
        lungObjct.SetActive(false);
    }
    /// <summary>
    /// isRunning is forced false here whatever the inspector says, and the original material is
    /// cached so XRayOff can restore it.
    /// </summary>
    void Start () {
        isRunning =false;
        if(Myself==null){
            Myself = gameObject.transform;
        }
        animator = Myself.GetComponent<Animator>();
		characterController = GetComponent<CharacterController>();
        nvAgent = GetComponent<NavMeshAgent>();
        MyAudioS = GetComponent<AudioSource>();
        // isWalking is a float that blends motion: 0 stands, 0.2 slow walk, 0.6 run.
        animator.SetFloat("isWalking", 0);

        m_mat = m_rend.material;
    }
    public void DummyFunction()
    {
        m_rend.material = XRay_Material;
    }
    void Update () {

        if (isRunning && !isDead && !isAttacker)
        {
            if(timethink <= 0)
            {
                // Picks a point within 30 units on x and z at y 0; from x 10 the new x lies
                // between -20 and 40.
                targetPosition = new Vector3(Random.Range(Myself.transform.position.x - 30, Myself.transform.position.x + 30), 0, Random.Range(Myself.transform.position.z - 30, Myself.transform.position.z + 30));
                timethink = Random.Range(5, 7);
                NavMeshHit hit;
                // If no NavMesh lies within 1 unit of the point, timethink is set to 0 so another
                // point is tried next frame.
                if(NavMesh.SamplePosition(targetPosition, out hit, 1.0f, NavMesh.AllAreas))
                {
                    animator.SetFloat("isWalking", 0.6f);
                    nvAgent.speed = 1;
                    nvAgent.SetDestination(targetPosition);
                }
                else
                {
                    timethink = 0;
                }
            }
            else
            {
                timethink -= 1 * Time.deltaTime;
            }

            // This timer only advances inside this branch, so the 20 seconds count running time
            // only.
            timeAgainStop += Time.deltaTime;
            if(timeAgainStop >= 20)
            {
                isRunning = false;
                timeAgainStop = 0;
                animator.SetFloat("isWalking", 0);
                nvAgent.speed = 0;
            }

        }
        else if (!isDead && isAttacker && isRunning)
        {
            animator.SetFloat("isWalking", 0.6f);
            nvAgent.speed = 1;
            // The destination is refreshed every frame so the agent follows a moving player.
            nvAgent.SetDestination(GamePlay.instance.player.transform.position);
            if (Vector3.Distance(Myself.position, GamePlay.instance.player.transform.position) < 2.2f)
            {
                animator.SetFloat("isWalking", 0);
                nvAgent.speed = 0;
                animator.SetBool("isAttacking", true);
            }
        }

        // Runs independently of the branches above, with a smaller 10-unit range and speed 0.3.
        if (isWalkAtStart)
        {
            print("Walk At Start");
            if (timethink2 <= 0)
            {
                targetPosition = new Vector3(Random.Range(Myself.transform.position.x - 10, Myself.transform.position.x + 10), 0, Random.Range(Myself.transform.position.z - 10, Myself.transform.position.z + 10));
                timethink2 = Random.Range(10, 15);
                NavMeshHit hit;
                if (NavMesh.SamplePosition(targetPosition, out hit, 1.0f, NavMesh.AllAreas))
                {
                    animator.SetFloat("isWalking", 0.2f);
                    nvAgent.speed = 0.3f;
                    nvAgent.SetDestination(targetPosition);
                }
                else
                {
                    timethink2 = 0;
                }
            }
            else
            {
                timethink2 -= 1 * Time.deltaTime;
            }
        }
        // Advances every frame; with isAlwayesIdle set, neither branch below fires and the walk
        // mode never toggles.
        timeAgainStop2 += Time.deltaTime;

        // Walking for 20 seconds stops the walk; being idle for 20 seconds starts it again.
        if (timeAgainStop2 >= 20 && isWalkAtStart &&!isAlwayesIdle )
        {
            isWalkAtStart = false;
            timeAgainStop2 = 0;
            animator.SetFloat("isWalking", 0);
            nvAgent.speed = 0;
        }
        else if (timeAgainStop2 >= 20 && !isWalkAtStart && !isAlwayesIdle)
        {
            isWalkAtStart = true;
            timeAgainStop2 = 0;
        }
        #region Gravity
        
        isGrounded = GroundChecking();
        moveDirection.y = fallvelocity;
        if (!isGrounded)
        {
            // With GravityMult 1, half a second airborne brings fallvelocity to -45.
            fallvelocity -= 90f * GravityMult * Time.deltaTime;
        }
        #endregion
    }

    // Movement Gravity
    public float GravityMult = 1;
    public float DistanceToGround = 0.1f;
    bool isGrounded = false;
    
    /// <summary>
    /// Returns false with no Collider; otherwise trusts CharacterController.isGrounded first, then
    /// casts a ray down from the collider's bounds centre of length DistanceToGround + 0.1.
    /// </summary>
    public bool GroundChecking()
    {
        if (GetComponent<Collider>())
        {
            if (characterController.isGrounded)
            {
                return true;
            }
            else
            {
                RaycastHit hitgrounded;
                if (Physics.Raycast(GetComponent<Collider>().bounds.center, -Vector3.up, out hitgrounded, DistanceToGround + 0.1f))
                {
                    return true;
                }
            }
        }
        return false;
    }
    /// <summary>
    /// The Invoke names DeActiveGameObject by string, so renaming that method stops the object from
    /// being hidden.
    /// </summary>
    public void Dead()
    {
        isRunning = false;
        isDead = true;
        MyAudioS.loop = false;
        MyAudioS.clip = deathSound;
        MyAudioS.Play();
        animator.SetTrigger("isDead");
        nvAgent.speed = 0;
        GetComponent<bl_MiniMapItem>().DestroyItem(true);
        Invoke("DeActiveGameObject", 5);
    }
    /// <summary>
    /// Each part is shown only when its flag is set; nothing here hides them again.
    /// </summary>
    public void ActiveBodyParts()
    {
        if (isHeadAct)
        {
            headObjct.SetActive(true);
        }
        if (isLungAct)
        {
            lungObjct.SetActive(true);
        }
        if (isHeartAct)
        {
            heartObjct.SetActive(true);
        }

    }
    void DeActiveGameObject()
    {
        gameObject.SetActive(false);
    }
    /// <summary>
    /// Ignored once dead. It also ends the slow walk so the running branches take over.
    /// </summary>
    public void AttackRun()
    {
        if (!isDead)
        {
            MyAudioS.clip = attackSound;
            MyAudioS.Play();
            isRunning = true;
            isWalkAtStart = false;
        }
    }
    /// <summary>
    /// DummyFunction applies the same material swap.
    /// </summary>
    public void XRayOn()
    {
        m_rend.material = XRay_Material;
    }
    public void XRayOff()
    {
        m_rend.material = m_mat;
    }
}
