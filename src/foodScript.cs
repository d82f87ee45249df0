/*
 * Runs one piece of food. It stays live for foodLife seconds; then spawn hides it, waits a random
 * delay and brings it back at a random spot around its start position, on the terrain surface when
 * a terrain is active. Boids from echoSystemScripts closer than 5 units push it through its
 * Rigidbody. A double click on a collider places it at the hit point at once. alive and the tag
 * are dropped while hidden and restored on reappearance.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class foodScript : MonoBehaviour
{
	public bool limit2D;

	public float minTimeForNextFood = 2;
	public float maxTimeForNextFood = 5;

	public int foodRange = 20;
	public int foodHeightRange = 20;

	public Vector3 defPos;

	public float foodTimer;
	public float foodLife = 2;

	public bool mouseClick;

	public bool simulationOn = true;

	public string defaultTag;
	public bool alive;
	public float doubleClickStart;

	public BoidSystem[] echoSystemScripts;
	public BoidSystem[] boidSystems;
	public bool boidInteraction = true;

	public virtual void Start()
	{
		defPos = transform.position;
		defaultTag = tag;
		alive = true;
	}

	public virtual IEnumerator spawn()
	{
		float waitTime = UnityEngine.Random.Range(minTimeForNextFood, maxTimeForNextFood);

		tag = "Untagged";
		alive = false;
		GetComponent<Renderer>().enabled = false;
		// These resets happen before the first yield, and StartCoroutine runs up to that yield at
		// once, so the next Update finds foodTimer 0 and no longer growing and starts no second
		// spawn.
		foodTimer = 0;
		yield return new WaitForSeconds(waitTime);

		Vector3 pos = transform.position;
		// Integer Random.Range excludes its upper bound, so with foodRange 20 the offset runs from
		// −20 to 19.
		pos.x = defPos.x + UnityEngine.Random.Range(-foodRange, foodRange);
		transform.position = pos;
		pos = transform.position;
		pos.z = defPos.z + UnityEngine.Random.Range(-foodRange, foodRange);
		transform.position = pos;

		float grndPos;

		if (Terrain.activeTerrain)
		{
			TerrainData td = Terrain.activeTerrain.terrainData;
			// GetInterpolatedHeight takes coordinates as a fraction of the terrain's size, hence
			// the division.
			float x = transform.position.x / td.size.x;
			float z = transform.position.z / td.size.z;

			grndPos = td.GetInterpolatedHeight(x, z);
		}
		else
		{
			grndPos = defPos.y;
		}

		pos = transform.position;
		pos.y = grndPos;
		transform.position = pos;

		if (!limit2D)
		{
			pos = transform.position;
			// The offset of −h to h−1 is clamped to between ground and ground + h, so negative
			// draws land on the ground; with h 20, −7 gives the ground and 12 gives 12 above it.
			pos.y = Mathf.Clamp(grndPos + UnityEngine.Random.Range(-foodHeightRange, foodHeightRange), grndPos, grndPos + foodHeightRange);
			transform.position = pos;
		}
		GetComponent<Renderer>().enabled = true;

		tag = defaultTag;
		alive = true;
	}

	public virtual IEnumerator OnTriggerEnter(Collider other)
	{
		Vector3 pos = transform.position;
		pos.x = defPos.x + UnityEngine.Random.Range(-foodRange, foodRange);
		transform.position = pos;

		pos = transform.position;
		pos.z = defPos.z + UnityEngine.Random.Range(-foodRange, foodRange);
		transform.position = pos;

		if (!limit2D)
		{
			pos = transform.position;
			// Integer range, so 1 to 19 above the start height, with no terrain lookup.
			pos.y = defPos.y + UnityEngine.Random.Range(1, 20);
			transform.position = pos;
		}

		yield return new WaitForSeconds(UnityEngine.Random.Range(minTimeForNextFood, maxTimeForNextFood));

		foodTimer = 0;
	}

	public virtual void FixedUpdate()
	{
		if (boidInteraction)
		{
			for (int i = 0; i < echoSystemScripts.Length; i++)
			{
				if (echoSystemScripts[i] != null)
				{
					BoidSystem bSystem = echoSystemScripts[i];

					for (int k = 0; k < bSystem.boid.Count; k++)
					{
						BoidType bInst = bSystem.boid[k];
						Vector3 vect = bInst.pos - transform.position;

						float ampl = 5;

						// Each boid closer than 5 units, but not at zero distance, which would
						// divide by zero, adds a force of fixed size 0.5 pointing from the boid
						// toward the food.
						if (vect.magnitude < 5 && vect.magnitude > 0)
						{
							GetComponent<Rigidbody>().AddForce(-vect * ampl / vect.magnitude / 10);
						}
					}
				}
			}
		}
	}

	public virtual void Update()
	{
		if (mouseClick && Input.GetMouseButtonUp(0))
		{
			// A release within 0.3 s of the last recorded release counts as a double click; a
			// slower one only records its time.
			if ((Time.time - doubleClickStart) < 0.3f)
			{
				RaycastHit hit;
				Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);

				if (Physics.Raycast(ray, out hit))
				{
					// A spawn still waiting would move the placed food, so it is stopped.
					StopAllCoroutines();
					transform.position = hit.point;
					GetComponent<Renderer>().enabled = true;
					tag = defaultTag;
					alive = true;
					foodTimer = 0;
				}
			}
			else
			{
				doubleClickStart = Time.time;
			}
		}

		// The Rigidbody is set non-kinematic every frame while simulationOn holds.
		if (simulationOn)
			GetComponent<Rigidbody>().isKinematic = false;

		if (alive)
			foodTimer += Time.deltaTime;

		if (foodTimer > foodLife)
		{
			StartCoroutine(spawn());
		}
	}
}
