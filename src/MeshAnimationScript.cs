/*
 * Animates a player by swapping the MeshFilter's mesh. While the Rigidbody2D is not kinematic,
 * ps.g is true and ps.s is false, Update cycles through meshes when the size of ps.h exceeds 0.1,
 * and otherwise falls back to idleMesh. NextMesh shows one entry of meshes_ISFW and holds it
 * against the idle fallback for a set time. A kinematic body with PlayerScript.dead set shows
 * deadMesh.
 */
using UnityEngine;
using System.Collections;
using System.Xml.Serialization;

public class MeshAnimationScript : MonoBehaviour {

	public MeshFilter mf;

	public Mesh[] meshes;
	public Mesh idleMesh;
	public Mesh shootMesh;
	public Mesh slideMesh;
	public Mesh fallMesh;
	public Mesh wallMesh;
	public Mesh deadMesh;

	Vector3[] vPos;

	int index;

	public Rigidbody2D rb;

	public PlayerScript ps;

	float runSpeed;
	public Mesh[] meshes_ISFW;


	bool wait;
	float s;

	int i, runFrame;

	Mesh mesh;

	void Start () {
		index = 0;

		if (!mf) {
			mf = GetComponent<MeshFilter> ();
		}

		mesh = mf.mesh;
	}

	void OnEnable () {
		StopAllCoroutines ();
		wait = false;
	}

	void OnDisable () {
		StopAllCoroutines ();
		wait = false;
	}

	/// <summary>
	/// Called only when this component sits on a camera, where it turns on wireframe drawing for
	/// that camera.
	/// </summary>
	void OnPreRender () {
		GL.wireframe = true;
	}

	float mesh_timer;
	float singleMeshTimer;

	/// <summary>
	/// The parameter index shadows the field. Running input zeroes the hold timer, so only standing
	/// still keeps the held mesh on screen.
	/// </summary>
	public void NextMesh (int index, float timer=0) {
		singleMeshTimer = timer;
		mesh = meshes_ISFW [index];
		mf.mesh = mesh;
	}

	IEnumerator MeshAnim () {
		wait = true;
		
		Mesh next_mesh = Instantiate (idleMesh);

		while (true) {
			
			if (ps) {
				if (!PlayerScript.dead && ps.g) {
					
					if (!ps.s) {
						if (Mathf.Abs (ps.rh) == 1) {
							index += 1;
							Debug.Log ("DD");

							if (index > meshes.Length - 1) {
								index = 0;
							}

							next_mesh = Instantiate (meshes [index]);
						} else {
							next_mesh = Instantiate (idleMesh);
						}
					}

					if (mesh != next_mesh) {
						mesh = next_mesh;
					}
				}

				yield return new WaitForSeconds (0.08f);

			} else if (mesh != deadMesh) {
				mesh = deadMesh;
			}
		}
	}

	void Update () {
		
		s = Mathf.Lerp (s, 1, Time.deltaTime * 5);

		if (!rb.isKinematic) {
			if (ps.g && !ps.s) {
				if (Mathf.Abs (ps.h) > 0.1f) {
					singleMeshTimer = 0;
					if (mesh_timer > 0) {
						mesh_timer -= Time.deltaTime * 5;
					} else {
						// Draining at 5 per second, 0.4 lasts 0.08 s, so run frames advance about
						// 12.5 times a second.
						mesh_timer = 0.4f;
						s = 2;
						runFrame += 1;
						if (runFrame > meshes.Length - 1) {
							runFrame = 0;
						}
						mesh = meshes [runFrame];
					}
				} else {
					if (singleMeshTimer <= 0) {
						mesh = idleMesh;
					} else {
						singleMeshTimer -= Time.deltaTime;
					}
				}
			}

			// Comparing sharedMesh first avoids reassigning the mesh every frame.
			if (mf.sharedMesh != mesh) {
				mf.mesh = mesh;
			}

		} else if (PlayerScript.dead && mf.sharedMesh != deadMesh) {
			mf.sharedMesh = deadMesh;
		}

	}
}
