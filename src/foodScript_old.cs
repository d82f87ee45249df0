/*
 * Keeps one food object moving. At random intervals between minTimeForNextFood and
 * maxTimeForNextFood it jumps to a random spot around its start position, set on the active
 * terrain. While mouseClick is on, holding the left button drags it to whatever collider is under
 * the cursor. A trigger hit moves it at once and resets the timer after a random wait.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class foodScript_old : MonoBehaviour
{
	public bool limit2D;

	public float minTimeForNextFood = 2;
	public float maxTimeForNextFood = 5;

	public int foodRange = 20;
	public int foodHeightRange = 20;

	public Vector3 defPos;

	public float foodTimer;
	public float foodEndTime;

	public bool mouseClick;

	public virtual void Start()
	{
		defPos = transform.position;
	}

	public virtual void spawn()
	{
		Vector3 pos = transform.position;
		pos.x = defPos.x + UnityEngine.Random.Range(-foodRange, foodRange);
		transform.position = pos;
		pos = transform.position;
		pos.z = defPos.z + UnityEngine.Random.Range(-foodRange, foodRange);
		transform.position = pos;

		// An active terrain must exist here; its height at the new x and z becomes the base
		// height.
		TerrainData td = Terrain.activeTerrain.terrainData;
		float grndPos = td.GetInterpolatedHeight(transform.position.x / td.size.x, transform.position.z / td.size.z);

		pos = transform.position;
		pos.y = grndPos;
		transform.position = pos;

		if (!limit2D)
		{
			pos = transform.position;
			pos.y = Mathf.Clamp(grndPos + UnityEngine.Random.Range(-foodHeightRange, foodHeightRange), grndPos, grndPos + foodHeightRange);
			transform.position = pos;
		}

		foodTimer = 0;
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
			pos.y = defPos.y + UnityEngine.Random.Range(1, 20);
			transform.position = pos;
		}

		yield return new WaitForSeconds(UnityEngine.Random.Range(minTimeForNextFood, maxTimeForNextFood));

		foodTimer = 0;
	}

	public virtual void Update()
	{
		if (mouseClick && Input.GetMouseButton(0))
		{
			RaycastHit hit;
			Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);

			if (Physics.Raycast(ray, out hit))
				transform.position = hit.point;
		}

		foodTimer += Time.deltaTime;

		// foodEndTime starts at 0, so the first frame in which time passes spawns at once; each
		// spawn picks the next interval and resets foodTimer. A maxTimeForNextFood of 0 or less
		// stops respawning.
		if (maxTimeForNextFood > 0 && foodTimer > foodEndTime)
		{
			foodEndTime = UnityEngine.Random.Range(minTimeForNextFood, maxTimeForNextFood);
			spawn();
		}
	}
}
