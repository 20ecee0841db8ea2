/*
 * Runs a 2D player character. Each frame, Update reads input, casts a ray down and a ray sideways,
 * and from those sets the grounded, wall and airborne flags, the facing, the mesh pose and a
 * global shader direction. FixedUpdate then turns those flags into velocity changes and downward
 * forces. Jump and Action branch from the current state into jumps, wall jumps, shots, slides and
 * dashes. New_Dash makes the body kinematic and moves it along a raycast, chaining into further
 * dashes when it hits breakables or enemies. Nearly every state reset first calls
 * StopAllCoroutines, so no dash or correction resumes halfway. Die freezes the body and runs
 * Death_Move, which ends in InstaRestart; that returns the player to the start point and raises
 * the static restart event.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class PlayerScript : MonoBehaviour {

    /// <summary>
    /// Assigned in Awake, so it refers to the last instance that woke; other code reaches the
    /// player through it.
    /// </summary>
    public static PlayerScript instance;
	public AudioClip[] player_sounds;

    /// <summary>
    /// Ground tangent from the previous frame, pointing the way the player faces, or zero in the
    /// air. Update compares it with gd to detect a change of slope.
    /// </summary>
    public Vector2 g_dir;
    public Vector2 rb_vel;
    /// <summary>
    /// Sent every Update to the global shader vector _Dir.
    /// </summary>
    public Vector2 shader_vel;
	public Vector2 gd;

	public AudioSource my_audio;
    public Transform t;
    public Transform trigger;
	public Transform mesh;

    /// <summary>
    /// Used as the ground speed target, the fall clamp, the dash speed factor (twice this) and the
    /// threshold for jump and slide boosts.
    /// </summary>
    private float max_vel = 40;
    private float jumpVel = 20;
    private float jumpXM = 1.5F;

    [Header("Sparks")]
    public Transform tSparks;
    public ParticleSystem psSparks;

    public Rigidbody2D rb;
    public LineRenderer lr;
	public ParticleSystem p;
    public MeshAnimationScript mesh_anim;

    /// <summary>
    /// Horizontal input in -1..1, with rh as the rounded value. On desktop both come from the
    /// Horizontal axis every frame; on tablet they come from SetH or TouchControl.
    /// </summary>
    [HideInInspector]
    public float h = 1;
    [HideInInspector]
    public float rh;
    /// <summary>
    /// Slope angle in degrees last applied to the mesh; angle holds the value for the current
    /// frame.
    /// </summary>
    [HideInInspector]
    public float a;
    private float angle;
    [HideInInspector]
    public float rWidth;
    /// <summary>
    /// Scales the downward forces in FixedUpdate. Update eases it back toward 20; Jump sets it to
    /// 0, and Collision_Jump and New_Dash set it to 10.
    /// </summary>
    [HideInInspector]
    public float gravity = 10;
    [HideInInspector]
    public float mgt;
    /// <summary>
    /// While sTimer is above zero and the player is grounded, Update turns on the slide flag s and
    /// counts the timer down.
    /// </summary>
    [HideInInspector]
    public float Timer, sTimer;
    [HideInInspector]
    public float lrWidth;

    /// <summary>
    /// g is true while ground lies within 1 unit below. s marks a slide, which punches enemies and
    /// blocks Danger deaths. d marks a dash and blocks Jump. w marks wall contact.
    /// </summary>
    [HideInInspector]
    public bool g; 
	[HideInInspector]
	public bool s; 
	[HideInInspector]
	public bool d;
    [HideInInspector]
    public bool w;
    [HideInInspector]
    public bool left;
    [HideInInspector]
    public bool act;

    private RaycastHit2D hit;
    private RaycastHit2D aHit;
    /// <summary>
    /// Ground and wall rays use layerMask; shots, slides and dashes use s_layerMask.
    /// </summary>
    private int layerMask = 1025;
    private int s_layerMask = 25601;
    private RaycastHit2D shot_hit;
    private RaycastHit2D a_hit;
    private Vector3 startPos;
    private Vector2 hitStart;
	private Vector2 hit_pos;
	private float swipe_dist;
    private RaycastHit2D wHit;
    private float nDist, minDist;
    private GameObject tObj;

    private int combo;
    
    public Transform ps_t;
    public ParticleSystem ps;


	/// <summary>
	/// Raised by InstaRestart only.
	/// </summary>
	public delegate void InstantRestart();
	public static event InstantRestart restart;

    private void Awake()
    {
        instance = this;
        // Screen.width/100 is integer division, so a screen 1080 or 1099 pixels wide gives 10.
        swipe_dist = Screen.width/100;
    }

    void Start()
    {
        // Stores the current scene index under Last_Level each time a level starts.
        PlayerPrefs.SetInt("Last_Level", Application.loadedLevel);
        if(LevelSetup.instance)
        {
            t.position = LevelSetup.instance.playerStartPoint;
        }
        // Captured after any LevelSetup override, so InstaRestart returns to the level's start
        // point.
        startPos = t.position;
    }

    public void InstaRestart()
    {
		// The restart event is raised only when it has listeners.
		if (restart != null) {
			SoundManager.PlaySound (2);
			MusicBox.newPitch = 1.25F;
			restart ();
		}

        // A Collision_Jump or Vel_Correction stopped between its yields cannot clear wait itself.
        StopAllCoroutines();
        wait = false;
        UIMessage.instance.Clear();
        d = false;
        // Puts the body back at the start, dynamic and at rest, with the combo count cleared.
        t.position = startPos;
        rb.isKinematic = false;
        rb.velocity = Vector2.zero;
        t.eulerAngles = Vector3.zero;
        combo = 0;
    
		CameraScript.mode = CameraScript.FollowMode.Smart;
		CameraScript.cFar = Color.green * 0.9f;
		CameraScript.shakeMgt = 6F;
		// dead is cleared last, which allows SetH, Jump and Action again.
		dead = false;
    }

    /// <summary>
    /// Acts as a launch pad: a dash in progress is cancelled, horizontal speed becomes at least
    /// max_vel in the facing direction, vertical speed is replaced, and a 750 upward force is
    /// added.
    /// </summary>
    public void Jump_Trigger()
    {
        if (rb.isKinematic)
        {
            StopAllCoroutines();
            rb.isKinematic = false;
            d = false;
            combo = 0;
        }

        // A clamp with max_vel as the floor: a speed of 25 becomes 40, while 55 stays 55.
        float n_vel = Mathf.Clamp(rb.velocity.magnitude, max_vel, Mathf.Infinity);
        rb.velocity = new Vector2(n_vel * (left ? -1 : 1), 0);
        rb.AddForce(Vector2.up * 750);
        PlaySound(0);

		CameraScript.cFar *= 1.5F;
		CameraScript.shakeMgt = 4F;
    }

    public void Flip()
    {
        // Turning around ends a slide at once.
        if (s) { sTimer = 0F; }

        left = !left;
		if (left) {
			mesh.localScale = new Vector3 (-1, 1, 1);
		} else {
			mesh.localScale = Vector3.one;
		}
    }

    /// <summary>
    /// Returns the nearest object tagged Target whose offset is under 3.85 on both axes, or null.
    /// One at (4, 0) is rejected even though its distance is only 4.
    /// </summary>
    private GameObject FindTarget()
    {
        GameObject[] enemiesInScene = GameObject.FindGameObjectsWithTag("Target");
        GameObject nearestEnemy = null;
        float minDist = Mathf.Infinity;

        Vector3 pos = t.position;
        foreach (GameObject go in enemiesInScene)
        {
            float xDist = Mathf.Abs(go.transform.position.x - pos.x);
            float yDist = Mathf.Abs(go.transform.position.y - pos.y);
            float dist = Vector2.Distance(go.transform.position, pos);
            // The nearest target inside the 3.85 box wins.
            if (xDist < 3.85F && yDist < 3.85F && dist < minDist)
            {
                minDist = dist;
                nearestEnemy = go;
            }
        }
        return nearestEnemy;
    }

    public void PlaySound(int i)
    {
        // An index beyond the clip array is silently ignored. Each play gets a random pitch
        // between 0.75 and 1.25.
        if (i < player_sounds.Length)
        {
            my_audio.clip = player_sounds[i];
            my_audio.pitch = Random.Range(0.75F, 1.25F);
            my_audio.Play();
        }
    }

    void Pos_Correction()
    {
        // Snaps x to the centre of its unit cell: 3.2 becomes 3.5, and -0.3 becomes -0.5.
        Vector2 pos = new Vector2(Mathf.Floor(t.position.x) + 0.5F, t.position.y);
        t.position = pos;
    }

    void Pos_Correction_Y()
    {
        Vector2 pos = new Vector2(t.position.x, Mathf.Floor(t.position.y) + 0.5F);
        t.position = pos;
    }

    /// <summary>
    /// Touch input: a moving first touch steers toward its half of the screen, and any other phase
    /// stops movement. When a second touch begins while steering, Action runs.
    /// </summary>
    void TouchControl()
    {
        if (Input.touches.Length > 0)
        {
            Touch tch = Input.GetTouch(0);
            if (tch.phase == TouchPhase.Moved)
            {
                if (tch.position.x < Screen.width / 2)
                {
                    h = -1;
                    rh = -1;
                }
                else
                {
                    h = 1;
                    rh = 1;
                }
            }
            else
            {
                h = 0;
                rh = 0;
            }
            if (Input.touches.Length == 2 && h != 0)
            {
                if (Input.GetTouch(1).phase == TouchPhase.Began)
                {
                    Action();
                }
            }
        }
        else
        {
            h = 0;
            rh = 0;
        }
    }

    public void SetH(int newH)
    {
        // Input is ignored while dead, unlike ResetH.
        if (dead)
        {
            return;
        }

        h = newH;
        rh = newH;
    }

    public void ResetH()
    {
        h = 0F;
        rh = 0F;
    }

    /// <summary>
    /// Statics shared with other scripts and with the coroutines. wait is true while Collision_Jump
    /// or Vel_Correction runs, so OnCollisionEnter2D does not start another. GOD_MODE makes Die do
    /// nothing.
    /// </summary>
    public static bool dead;
    public static bool wait;
    public static bool GOD_MODE;

    void Update(){
        rb_vel = rb.velocity;
        mgt = rb_vel.magnitude;

        // The tablet flag decides the input source, because the desktop axis would overwrite touch
        // values every frame.
        if(!IntroScript.tablet){
            h = Input.GetAxisRaw("Horizontal");
            rh = Mathf.RoundToInt(h);
        }

        if(!IntroScript.tablet && Input.GetButtonDown("Jump") && !dead){
            Jump();
        }

        // Everything in this branch needs a dynamic body; during a dash or a death the body is
        // kinematic and the else branch runs instead.
        if (!rb.isKinematic){

            if (Input.GetButtonDown ("Back") && !UIM.paused) {
                InstaRestart ();
          	}

      		// Looks 4 units down, but the player only counts as landed within 1 unit (see the
      		// landing check below).
      		hit = Physics2D.Raycast(t.position, -Vector2.up, 4F, layerMask);

      		// Eases toward 20: at 60 fps each frame closes about 8% of the gap, so after Jump sets
      		// 0 it recovers over a few tenths of a second.
      		gravity = Mathf.Lerp(gravity, 20F, Time.deltaTime * 5F);

            if(!UIM.paused && !UIManager.pause && !UIManager.waiting){
        		// The player only turns around when grounded and the input passes 0.25 against the
        		// facing; in the air the facing holds.
        		if(g && Mathf.Abs(h) > 0){
        			if((h > 0.25F && left) || (h < -0.25F && !left)){
        				Flip();
        			}
        		}
                if(!IntroScript.tablet && Input.GetButtonDown("Action")){
                    Action();
                }
            }
            else{
                rh = 0; h = 0;
            }

            if(hit)
            {
                // Turns the normal (x, y) into the tangent (y, -x), which points right, and
                // reverses it when facing left. Flat ground (0, 1) gives (1, 0), or (-1, 0) facing
                // left.
                gd = new Vector2(hit.normal.y, -hit.normal.x) * (left ? -1 : 1);
                // A normal of (-0.707, 0.707), a slope rising to the right, gives 45 * -(-1) = 45
                // degrees, which is counter-clockwise.
                angle = Vector2.Angle(hit.normal, Vector2.up) * -Mathf.Sign(hit.normal.x);
            }
            else
            {
                gd = Vector2.zero;
                angle = 0;
            }

            if(g_dir != gd)
            {
                // When the tangent tips downward while grounded, for example at the crest of a
                // hill, g_timer briefly blocks landing so the player leaves the ground instead of
                // sticking to the far side.
                if(g && gd.y < g_dir.y && Mathf.Abs(a) != Mathf.Abs(angle))
                {
                    g_timer = 1.0F;
                    Debug.DrawRay(t.position, Vector2.up * 10F, Color.gray);
                }
        		g_dir = gd;
                // On a slope change while sliding, a ray ahead checks for a Breakable and sets
                // time_warp to 1 when one is found.
                if(s)
                {
                    shot_hit = Physics2D.Raycast(t.position, Vector2.right * ((left)?-1:1), 100F, s_layerMask);
                    if (shot_hit)
                    {
                        if (shot_hit.transform.CompareTag("Breakable"))
                        {
                            CameraScript.time_warp = 1;
                        }
                    }
                }
            }
            if(a != angle)
            {
                a = angle;
            }

            // Landing needs ground within 1 unit and an expired g_timer.
            if(hit && hit.distance < 1F && g_timer <= 0){
                w = false;
                if(!g){
                	g = true;
                    w = false;
                    wHit = new RaycastHit2D();
                    mesh.localEulerAngles = new Vector3(0, 0, a);
                    if (rh == 0) { mesh_anim.NextMesh(0, 0); }

                    // On level ground, landing snaps the body 0.5 above the hit point, removes
                    // upward speed and limits the fall speed to max_vel.
                    if (g_dir.y == 0)
                    {
                        rb.velocity = new Vector2(rb.velocity.x, Mathf.Clamp(rb.velocity.y, -max_vel, 0));
                        t.position = new Vector2(hit.point.x, hit.point.y + 0.5F);
                    }

                }else{
                    // Standing on a collider in layer 8 kills the player unless sliding.
                    if (!s && hit.collider.gameObject.layer == 8) { Die(); }
                    if(sTimer > 0){
                        if (!s){
                            s = true;
                            mesh_anim.NextMesh(1, 0);
                        }else{
                            // The slide timer only runs down on level or rising ground, so a
                            // downhill slide lasts until speed falls below 10.
                            if (g_dir.y >= 0) { sTimer -= Time.deltaTime;}
                            if (mgt < 10){
                                sTimer = 0F;
                                if (mgt < 1){
                                    // A slide that has nearly stopped (speed under 1) looks 2
                                    // units ahead on layer 14. A Danger there kills the player;
                                    // otherwise the player is pushed back with sparks.
                                    RaycastHit2D dHit = Physics2D.Raycast(t.position, g_dir, 2F, 1 << 14);
                                    if(dHit && dHit.collider.CompareTag("Danger")){
                                        Die();
                                    }
                                    else{
                                        CameraScript.shakeMgt = 3F;
                                        rb.AddForce(-g_dir * 1000);
                                        Sparks(t.position, -g_dir);
                                    }
                                }
                            }
                        }
                    }
                    else if(s){
                        s = false;
                    }
                }
            }else{
                // Airborne branch: any slide ends, and a 1-unit ray looks for a wall in the facing
                // direction.
                s = false; sTimer = 0;

                wHit = Physics2D.Raycast(t.position, Vector2.right * ((left)?-1:1), 1F, layerMask);
                bool onWall = false;

                if(wHit){
                    // Only a surface with an exactly horizontal normal, closer than 0.55, counts
                    // as a wall. On first contact a grounded player gets a lift of 100 and is
                    // snapped 0.5 from the wall.
                    if(wHit.normal.y == 0 && wHit.distance < 0.55F){
                        if(!w){
                            if(g){
                                g = false;
                                rb.AddForce(Vector2.up * 100);
                            }
                            w = true;
                            mesh.localEulerAngles = Vector3.zero;
                            t.position = new Vector2(wHit.point.x + (left?0.5F:-0.5F), t.position.y);
                            mesh_anim.NextMesh(3, 0);
                        }
                        onWall = true;
                    }
                }
                // Leaving a wall while not falling, with no grace time, starts Collision_Jump, a
                // small hop forward.
                if(w && !onWall){
                    w = false;
                    int next = g?0:2;
                    mesh_anim.NextMesh(next, 0);
                    if(g_timer <= 0){
                        if(rb.velocity.y >= 0){
                            StartCoroutine(Collision_Jump());
                        }
                    }
                }
                if (g){
                    g = false;
                    mesh_anim.NextMesh(2, 0);
                }
            }

            // Decays at 10 per second, so a value of 1 lasts about 0.1 s.
            if(g_timer > 0){
                g_timer -= Time.deltaTime * 10.0F;
            }

            if (g){
                mesh.localEulerAngles = new Vector3(0, 0, a);
                mesh.position = new Vector3(hit.point.x, hit.point.y, 0.1F);
                if (mgt > 5){
                    // Horizontal speed relative to the facing, scaled by max_vel and shakeMgt.
                    // Moving at 40 with shakeMgt 4 gives (4, 0).
                    shader_vel = new Vector2(rb_vel.x * ((left) ? -1 : 1), 0) / max_vel * CameraScript.shakeMgt;
                }else{
                    shader_vel = Vector2.right * ((left) ? -0.1F : 0.1F);
                }
            }else{
                mesh.localEulerAngles = Vector3.zero;
                mesh.localPosition = new Vector3(0, -0.5F, 0.1F);

                if (!left){
                    shader_vel = rb_vel / max_vel * CameraScript.shakeMgt;
                }else{
                    // x is mirrored when facing left, so the shader receives the velocity relative
                    // to the facing.
                    shader_vel = new Vector2(-rb_vel.x, rb_vel.y) / max_vel * CameraScript.shakeMgt;
                }
            }
            Shader.SetGlobalVector("_Dir", shader_vel);
        }
        else{
            mesh.localPosition = new Vector3(0, -0.5F, -0.2F);

            // Uses unscaled time, so the ease toward (0, 0.5) keeps moving even when the time
            // scale is changed.
            shader_vel = Vector2.Lerp(shader_vel, Vector2.up / 2F, Time.unscaledDeltaTime * 5F);
            Shader.SetGlobalVector("_Dir", shader_vel / 2);

            if (Input.GetButtonDown("Action"))
            {
                // Latches an Action press that happens during a dash or a death.
                act = true;
            }

            g = false; s = false; w = false;
        }
    }

    /// <summary>
    /// Grace timer. While it is positive, landing, Danger triggers and wall-leave hops are
    /// suppressed. Jumps set it to 1; collisions and New_Dash clear it.
    /// </summary>
    float g_timer;
    private bool swiping;

    private void OnCollisionEnter2D(Collision2D c)
    {
        // Only the first contact point is examined.
        ContactPoint2D contact = c.contacts[0];
        g_timer = 0F;
        Debug.DrawRay(contact.point, contact.normal, Color.red);

        if(hit)
        {
            // With ground below, a contact whose normal is mostly vertical and differs from the
            // ground normal starts Vel_Correction, which restores the speed the impact took away.
            if(Mathf.Abs(contact.normal.x) < 0.5F)
            {
                if(contact.normal.y >= 0 && contact.normal != hit.normal && !(wait) && g_timer <= 0)
                {
                    StartCoroutine(Vel_Correction());
                }
            }
        }
        // In the air with no wall, a contact from a tilted surface facing up (for example a
        // corner) starts Collision_Jump.
        if(!hit && !wHit){
            if(contact.normal.y > 0 && contact.normal != Vector2.up && !(wait) && g_timer <= 0){
                StartCoroutine(Collision_Jump());
            }
        }
    }

    void EmitJumpParticles(Vector2 dir){
        // LookRotation aims the emitter's forward axis along the 2D direction.
        ps_t.rotation = Quaternion.LookRotation(dir);
        ps.Emit(5);
    }

    /// <summary>
    /// The body is given a vertical speed of max_vel/3, about 13.3, with no horizontal speed. After
    /// the frame ends and one physics step runs, a push of 500 is added in the facing direction.
    /// </summary>
    IEnumerator Collision_Jump(){
        wait = true;
        PlaySound(0);
        Vector2 dir = Vector2.right * ((left)?-1:1);
        EmitJumpParticles(new Vector2((left)?1:-1, 1));
        g_timer = 1;
        gravity = 10;
        rb.velocity = new Vector2(0, max_vel / 3F);
        yield return new WaitForEndOfFrame();
        yield return new WaitForFixedUpdate();
        rb.AddForce (dir * 500);
        wait = false;
    }

    /// <summary>
    /// Saves the velocity from before the collision, lets one physics step resolve, then puts the
    /// velocity back.
    /// </summary>
    IEnumerator Vel_Correction(){
        wait = true;
        Vector2 vel = rb.velocity;
        yield return new WaitForEndOfFrame();
        yield return new WaitForFixedUpdate();
        rb.velocity = vel;
        wait = false;
    }

    /// <summary>
    /// Stops any running dash and makes the body dynamic; New_Dash makes it kinematic again on its
    /// first step.
    /// </summary>
    public void DashFromDash(Vector2 dir){
        if (rb.isKinematic)
        {
            StopAllCoroutines();
            rb.isKinematic = false;
        }
		CameraScript.shakeMgt = 2F;
        StartCoroutine(New_Dash(dir));
    }

    /// <summary>
    /// Cancels a dash. FixedUpdate holds the velocity at zero while the body is kinematic, so the
    /// player resumes from rest.
    /// </summary>
    public void Break_Jump(){
        PlaySound(0);
        CameraScript.time_warp = 1;
        StopAllCoroutines();
        wait = false;
        rb.isKinematic = false;
        d = false;
    }

	public void Sparks(Vector3 pos, Vector3 normal){
		tSparks.position = pos;
		tSparks.rotation = Quaternion.LookRotation (normal);
		psSparks.Play ();
	}

    public void Jump(){
        if(dead)
        {
            return;
        }

        // Cleared before the target check, so gravity ramps back up from 0 even when a target is
        // activated instead of a jump.
        gravity = 0;

        if(FindTarget())
        {
            FindTarget().BroadcastMessage("Activate");
            return;
        }

        // No jump is possible during a dash or while frozen.
        if (!rb.isKinematic && !d){

            Vector2 hit_dir;
            LayerMask layerMask = 1 << 14;

            if(!w){
            	hit_dir = -Vector2.up;
            }else{
            	hit_dir = Vector2.right * ((left)?-1:1);
            }

            // A Jump-tagged collider on layer 14 within 1 unit (below, or ahead on a wall) turns
            // the jump into a dash along its normal.
            RaycastHit2D opHit = Physics2D.Raycast(t.position, hit_dir, 1F, layerMask);
            if (opHit && opHit.collider.CompareTag("Jump"))
            {
                StartCoroutine(New_Dash(opHit.normal));
                return;
            }

            float boost = 1;

            if (g){

                if (mgt > max_vel){
                    // On the ground, extra jump force starts only past max_vel and grows at half
                    // the rate. At mgt 120, boost = 120/80 = 1.5, which is then clamped so it is never
                    // below 1.
                    boost = mgt/(max_vel * 2);
                }

                boost = Mathf.Clamp(boost, 1, Mathf.Infinity);
                g_timer = 1;

                // On level ground the boosted 750 force is applied. Downhill, vertical speed is
                // zeroed first so the slope's descent does not cancel the jump; uphill there is no
                // boost.
                if (Mathf.Abs(g_dir.y) < 0.1F){
                    rb.AddForce(Vector2.up * 750 * boost);
				}else if(g_dir.y < 0){
                    rb.velocity = new Vector2(rb.velocity.x, 0);
                    rb.AddForce(Vector2.up * 750);
                }else if(g_dir.y > 0){
                    rb.AddForce(Vector2.up * 750);
                }

				CameraScript.shakeMgt = 1F;
				CameraScript.time_warp = 0;
                PlaySound(0);
                mesh_anim.NextMesh(2, 0);
				EmitJumpParticles(hit.normal);
            }else if(w){
                if (mgt > max_vel){
                    // On a wall the boost uses the full ratio. At mgt 60, boost = 60/40 = 1.5, so the
                    // wall jump pushes up 1.5 times for each unit it pushes sideways.
                    boost = mgt/(max_vel);
                }
                boost = Mathf.Clamp(boost, 1, Mathf.Infinity);
                g_timer = 1;
                // Flip runs before the force is built, so the push points away from the wall.
                // Facing right into a wall, the force becomes (-1, boost) * 1250.
                rb.velocity = Vector2.zero;
                Flip();
                Vector2 force = new Vector2(((left)?-1:1), boost);
                rb.AddForce(force * 1250);
				CameraScript.shakeMgt = 1F;
                CameraScript.time_warp = 0;
                PlaySound(0);
                mesh_anim.NextMesh(2, 0);
                EmitJumpParticles(wHit.normal);
            }
        }
    }

    /// <summary>
    /// Leaves a dash at max_vel along its direction: a dash direction of (0, -1) leaves with
    /// velocity (0, -40).
    /// </summary>
    public void StopDash()
    {
        if (rb.isKinematic && dash_dir != Vector2.zero)
        {
            StopAllCoroutines();
            rb.isKinematic = false;
            rb.velocity = max_vel * dash_dir;
            d = false;
            combo = 0;
        }
    }

	public void Die(){
		// Runs once per life; dead blocks it until InstaRestart or OnEnable clears the flag.
		if (!GOD_MODE && !dead) {
			StopAllCoroutines ();

			SimpleFlare.instance.RunFlareAt (t.position + Vector3.up / 2F, 0.25F, 20F, 0.1F);

			if (lr.enabled)
				lr.enabled = false;

			PlaySound (6);

			Vector2 deathDir;
			// The death direction is up when grounded or moving at 5 or less, and along the motion
			// otherwise.
			if (g || rb.velocity.magnitude <= 5) {
				deathDir = Vector2.up;
			} else {
				deathDir = rb.velocity.normalized;
			}

			s = false; d = false;
			dead = true;
			CameraScript.time_warp = 1;
			CameraScript.cFar = new Color (Random.Range (0.5F, 1F), 0, Random.Range (0, 0.5F));
            CameraScript.mode = CameraScript.FollowMode.NP;
            CameraScript.target = t;
            CameraScript.cLight *= 2.5F;
			MusicBox.newPitch = -2;
			// Making the body kinematic hands movement to Death_Move and sends Update into its
			// frozen branch.
			rb.isKinematic = true;
			ButtonControl.check = true;

			Sparks (t.position, deathDir);
			StartCoroutine (Death_Move (deathDir));

		}
	}

	IEnumerator Death_Move(Vector3 dir){
		CameraScript.shakeMgt = 6F;
		float timer = 0F;

		// A radius-1 circle cast with zero distance finds any layer-14 collider overlapping the
		// player, and its normal replaces the death direction.
		RaycastHit2D s_hit = Physics2D.CircleCast(t.position, 1F, Vector2.up, 0F, 1 << 14);
		if (s_hit) {
			dir = s_hit.normal;
		}

		Vector3 new_pos = t.position + dir * 2;
		shader_vel = dir * 3;
		t.eulerAngles = new Vector3(0, 0, Random.Range(45, 90) * ((left)?1:-1));
		bool canSkip = false;
		// Eases toward a point 2 units along dir while the tilt of 45 to 90 degrees unwinds. After
		// 0.1 s a message appears and Back skips ahead; after 1 s InstaRestart runs either way.
		while (timer < 1F) {
			if (!canSkip && timer > 0.1F) {
				UIMessage.instance.Show (string.Empty, 0.5F);
				canSkip = true;
			}
			if (canSkip && Input.GetButtonDown ("Back") && !UIM.paused) {
				break;
			}
			t.position = Vector3.Lerp (t.position, new_pos, Time.deltaTime * 2.5F);
			t.eulerAngles = new Vector3 (0, 0, Mathf.LerpAngle (t.eulerAngles.z, 0, Time.deltaTime * 5F));
			timer += Time.deltaTime;
			yield return null;
		}
		InstaRestart ();
	}

    void OnEnable(){
        // Re-enabling resets the body. Shock_Wave with lethal set sends Damage to every Enemy
        // within radius 5.
        StopAllCoroutines();
        wait = false;
        if (rb)
        {
            rb.velocity = Vector2.zero;
            rb.isKinematic = false;
            
        }
        dead = false;
        Shock_Wave(5, true);
    }

    IEnumerator New_Shot(Vector3 dir)
    {
        PlaySound(2);

        // Sliding shoots from the body's centre; otherwise the shot starts 0.75 higher.
        Vector3 stpos = (s) ? t.position : t.position + new Vector3(0, 0.75F, 0);
        shot_hit = Physics2D.Raycast(stpos, dir, 1000F, s_layerMask);

		// Plays mesh 4 only when there is no input and no slide.
		if (h == 0 && !s) {
			mesh_anim.NextMesh (4, 0.5F);
		}

        // Null on a miss; it is only dereferenced inside the hit branch.
        Transform hit_object = shot_hit.transform;
        Vector3 point = (shot_hit) ? (Vector3)shot_hit.point : stpos + dir * 1000F;
        // The beam starts one unit along dir and lies at z = 0.1.
        Vector3 start_pos = stpos + dir;
        start_pos = new Vector3(start_pos.x, start_pos.y, 0.1F);
        Vector3 end_pos = point;
        end_pos = new Vector3(end_pos.x, end_pos.y, 0.1F);

        lr.SetPosition(0, start_pos);
        lr.SetPosition(1, end_pos);

        StartCoroutine (LRWidthUpdate (point));

        // A missed shot draws the laser to the ray's full length and makes no sparks.
        if (shot_hit)
        {
            Sparks (point, shot_hit.normal);
			if (hit_object.CompareTag ("Breakable") || hit_object.CompareTag ("Enemy")) {
				hit_object.SendMessage ("Damage");
				CameraScript.shakeMgt = 2F;

				if (CameraScript.target == hit_object.transform) {
					CameraScript.mode = CameraScript.FollowMode.Smart;
				}
                // After damaging a target, waits one frame before the camera values below are
                // reset.
                yield return null;
			}
        }

		CameraScript.shakeMgt = 4F;
		CameraScript.cFar = CameraScript.sc.light;
    }

	IEnumerator LRWidthUpdate(Vector2 endPos){
		lr.enabled = true;
		lrWidth = 1F;

		// Flickers for ten frames at random widths, then hides the line.
		for (int i = 0; i < 10; i++) {
			lr.SetWidth (lrWidth, lrWidth);
			lrWidth = Random.Range (0F, 1F);
			yield return null;
		}
		lrWidth = 0F;
		lr.SetWidth (0, 0);
		lr.enabled = false;
	}

    /// <summary>
    /// Actions in priority order: activate a nearby target, cancelling any dash. If grounded on a
    /// Breakable, dash down. If moving, shoot when sliding or slower than 5, otherwise Slide. If
    /// standing still, shoot along the ground. If airborne and not on a wall, dash down. On a wall
    /// nothing happens.
    /// </summary>
    public void Action()
    {
        if(dead)
        {
            return;
        }

		if(FindTarget())
		{
            Break_Jump();
			FindTarget().SendMessage("Activate");
			return;
		}
        else
        {
            if (g)
            {
                if (hit && hit.transform.CompareTag("Breakable"))
                {
                    StartCoroutine(New_Dash(-Vector2.up));
                }
                else if(h != 0)
                {
                    if (s || mgt < 5)
                    {
                        StartCoroutine(New_Shot(g_dir));
                    }
                    else
                    {
                        Slide();
                    }
                }
                else{
                    StartCoroutine(New_Shot (g_dir));
                }
            }
            else if(!w){
                StartCoroutine (New_Dash (-Vector2.up));
            }
        }
    }

    void Shock_Wave(int radius, bool lethal)
    {
        // Circle around the player; lethal sends Damage, otherwise Shock.
        foreach (Collider2D c in Physics2D.OverlapCircleAll(transform.position, radius))
        {
            if (c.CompareTag("Enemy"))
            {
                c.SendMessage((lethal) ? "Damage" : "Shock");
            }
        }
    }

    /// <summary>
    /// Direction of the current dash, which StopDash uses for its exit velocity.
    /// </summary>
    private Vector2 dash_dir;

    /// <summary>
    /// The body is frozen and waits one frame. It is then centred on the axis across the dash: a
    /// vertical dash snaps x (3.2 becomes 3.5) and a horizontal dash snaps y. Finally it moves at
    /// twice max_vel to just short of the first surface the ray hits.
    /// </summary>
    public IEnumerator New_Dash(Vector2 dir)
    {
        dash_dir = dir;
        d = true;
        rb.isKinematic = true;
        rb.velocity = Vector2.zero;
        PlaySound(1);
        CameraScript.cFar = CameraScript.sc.light;

		yield return null;

        shader_vel = -dir * 3;

        CameraScript.time_warp = 0;

        Vector2 new_pos;
        if (Mathf.Abs(dir.y) > Mathf.Abs(dir.x))
        {
            new_pos = new Vector2(Mathf.Floor(t.position.x) + 0.5F, t.position.y);
        }
        else
        {
            new_pos = new Vector2(t.position.x, Mathf.Floor(t.position.y) + 0.5F);
        }
        t.position = new_pos;
        g_timer = 0;
        gravity = 10;
        // Counts chained dashes; the break delay below shrinks as this grows.
        combo++;
        mesh_anim.NextMesh(2, 0);

        if (Mathf.Abs(dir.x) > 0.1F)
        {
            if (Mathf.Sign(dir.x) != ((left) ? -1 : 1))
            {
                Flip();
            }
        }

        a_hit = Physics2D.Raycast(t.position, dir, Mathf.Infinity, s_layerMask);

        Transform a_hit_t = a_hit.transform;

        // A hit object with a Rigidbody2D is made kinematic so it stays put while the dash
        // arrives.
        if (a_hit_t && a_hit_t.GetComponent<Rigidbody2D>())
        {
            if (a_hit_t.GetComponent<Rigidbody2D>())
            {
                a_hit_t.GetComponent<Rigidbody2D>().isKinematic = true;
            }
        }

        Vector2 normal = a_hit.normal;

        Vector2 reflect;

        // On a surface facing up, the bounce follows the surface tangent, turned to match the sign
        // of the dash's larger component. Other surfaces use a mirror reflection: a dash of (1, 0)
        // into a normal of (-1, 0) gives (-1, 0).
        if (normal.y > 0)
        {
            reflect = new Vector2(normal.y, -normal.x);
            if (Mathf.Abs(dir.x) < Mathf.Abs(dir.y))
            {
                if (Mathf.Sign(reflect.y) != Mathf.Sign(dir.y))
                {
                    reflect *= -1;
                }
            }
            else
            {
                if (Mathf.Sign(reflect.x) != Mathf.Sign(dir.x))
                {
                    reflect *= -1;
                }
            }
        }
        else
        {
            reflect = Vector2.Reflect(dir, normal);
        }

        bool last = true;

        // Hitting a Breakable or an Enemy makes the dash continue afterward instead of ending.
        if (a_hit_t && (a_hit_t.CompareTag("Breakable") || a_hit_t.CompareTag("Enemy"))){
            last = false;
        }

        // 0 means head-on. A dash of (0.6, -0.8) onto flat ground gives about 37 degrees, which
        // counts as glancing and sets the slide flag.
        float ang = Vector2.Angle(normal, -dir);
		if (ang > 30) {
			s = true;
		}

        Vector3 pos;
        if (a_hit)
        {
            pos = a_hit.point;
        }
        else
        {
            // With nothing hit, the dash ends 20 units out, with no sparks.
            pos = t.position + new Vector3(dir.x, dir.y, 0) * 20;
        }
        // The dash stops 0.75 short on a glancing hit and 0.5 short head-on.
        if (ang > 30)
        {
            pos -= new Vector3(dir.x, dir.y, 0) * 0.75F;
        }
        else
        {
            pos -= new Vector3(dir.x, dir.y, 0) * 0.5F;
        }

        // MoveTowards lands exactly on the target, so the loop ends.
        while(t.position != pos){
            t.position = Vector2.MoveTowards(t.position, pos, Time.deltaTime * max_vel * 2);
            Debug.DrawLine(t.position, pos, Color.magenta);
            if(ang != 0){
                Debug.DrawRay(pos, reflect, Color.green);
            }
            yield return null;
        }
        if (!last){
            CameraScript.time_warp = 0.5F;
            a_hit_t.SendMessage("Damage");
            Sparks(a_hit.point, normal);
            CameraScript.shakeMgt = 2F;
			CameraScript.cLight *= 1.2F;
            // The pause between chained breaks shrinks as the combo grows (it starts again with
            // each chain) and is clamped to 0.01–0.1 s. At combo 4, 0.11 - 0.02 = 0.09 s; from
            // combo 20 on it stays 0.01 s.
            float delay_timer = Mathf.Clamp(0.11F - (combo/200F), 0.01F, 0.1F);
            yield return new WaitForSeconds(delay_timer);
            if(a_hit_t.CompareTag("Jump")){
                StartCoroutine(New_Dash(a_hit.normal));
            }else{
                StartCoroutine(New_Dash(dir));
            }
        }else{
            d = false;
            PlaySound(6);
			CameraScript.shakeMgt = 4F;
			CameraScript.cLight *= 2F;
            CameraScript.cFar *= 0.75F;
            CameraScript.instance.transform.parent.localEulerAngles += new Vector3(0, 0, Random.Range(-5F, 5F));

            // A glancing hit on ground facing up releases the body along the tangent at 80 with
            // sTimer set to 1, which Update turns into a slide. A glancing hit on a wall or
            // ceiling pauses 0.1 s, then dashes again along the reflection.
            if (ang > 30){
                PlaySound(4);
                if(normal.y > 0){
                    sTimer = 1;
                    Sparks(a_hit.point, a_hit.normal);
                        rb.isKinematic = false;
                        if (Mathf.Sign(reflect.x) != ((left) ? -1 : 1) && reflect.y < 0){
                            Flip();
                        }
                        rb.velocity = reflect * max_vel * 2;
                        combo = 0;
                }else{
                    Sparks(a_hit.point, a_hit.normal);
                    CameraScript.time_warp = 1;
                    yield return new WaitForSeconds(0.1F);
                    StartCoroutine(New_Dash(reflect));
                }
            }else{
                // A head-on stop drops the body to rest and sends Shock to enemies within 10.
                if (a_hit) { Sparks(a_hit.point, a_hit.normal); }
                rb.isKinematic = false;
                rb.velocity = Vector2.zero;
                combo = 0;
                Shock_Wave(10, false);
            }
        }
    }

    void OnTriggerEnter2D(Collider2D c)
    {
        // An enemy is punched while sliding. Otherwise touching one kills the player, except
        // during a kinematic dash.
        if (c.CompareTag("Enemy")){
            if (s){
                c.SendMessage("Punch");
                CameraScript.shakeMgt = 1.25F;
            }else if (!rb.isKinematic){
                Die();
            }
        }else if(c.CompareTag("Danger")){
            if (!s && sTimer <= 0 && g_timer <= 0 && !rb.isKinematic){
                Die();
            }
        }
    }

    void OnTriggerExit2D(Collider2D c)
    {
        if (c.CompareTag("Unstable"))
        {
            c.SendMessage("React");
        }
    }

    void OnTriggerStay2D(Collider2D c)
    {
        if (c.CompareTag("Danger"))
        {
            // Same check as on entry, repeated every physics step, so a Danger entered during
            // grace time kills as soon as the grace ends.
            if (!s && g_timer <= 0 && sTimer <= 0 && !rb.isKinematic){
                Die();
            }
        }
    }

    void Slide()
    {
        PlaySound(5);
        CameraScript.cFar = CameraScript.sc.light;
        shot_hit = Physics2D.Raycast(t.position, Vector2.right * ((left)?-1:1), 100F, s_layerMask);
        if (shot_hit)
        {
            if (shot_hit.transform.CompareTag("Breakable"))
            {
                CameraScript.time_warp = 1;
            }
        }
        
        // The slide happens only when moving the way the player faces. Its boost is the full speed
        // ratio: at speed 60 the boost is 1.5, giving a velocity of g_dir * 40 * 1.5 * 1.5 = 90.
        float moveSign = Mathf.Sign(rb.velocity.x);
        float boost = 1;
        if(mgt > max_vel)
        {
            boost = mgt / max_vel;
        }

        if (moveSign == ((left)?-1:1)){
            sTimer = 1;
            rb.velocity = g_dir * max_vel * 1.5F * boost;
        }
    }

    /// <summary>
    /// Turns the state flags into motion. Inside FixedUpdate, Time.deltaTime is the fixed step, so
    /// with 0.02 the ground speed moves 20% toward its target each step.
    /// </summary>
    void FixedUpdate(){
        if (!rb.isKinematic){
            if (g){
                if (sTimer <= 0){
                    // Without input, a drag of -10 times the velocity brakes the player. In every
                    // grounded case a force along the reversed normal holds the body onto slopes.
                    if(rh != 0){
                        rb.velocity = Vector2.Lerp(rb.velocity, g_dir * max_vel, Time.deltaTime * 10);
                    }
                    else if(rb.velocity.magnitude > 0){
                        rb.AddForce(rb.velocity * -10);
                    }
                    rb.AddForce(hit.normal * -gravity * 4F);
                }
                else{
                    rb.AddForce(hit.normal * -gravity * 4F);
                }
            } 
            else if (w){
                // On a wall, horizontal speed is removed, the fall is limited to max_vel and
                // gravity is half the airborne amount.
                rb.velocity = new Vector2(0, Mathf.Clamp(rb.velocity.y, -max_vel, Mathf.Infinity));
                rb.AddForce(-Vector2.up * gravity * 2);
            }
            else{
                rb.AddForce(-Vector2.up * gravity * 4);
            }
        }
        else{
            // While kinematic the velocity is held at zero, so a body later returned to dynamic
            // starts from rest unless its velocity is set.
            rb.velocity = Vector2.zero;
        }
    }
}
