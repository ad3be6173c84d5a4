/*
 * Spreads the active children of this object evenly along X or Y, centred on the middle of their
 * starting positions. Each hidden child widens the gaps. Start collects the children sorted by
 * position and records the centre and base spacing. Update counts the active children every frame
 * and repositions them.
 */
using UnityEngine;
using System.Collections.Generic;

public class AutoLayoutScript : MonoBehaviour {

	public bool layoutInY;
	public float spaceMultiplier;

	private float center;
	private float minSpacing;
	private List<GameObject> childObjects = new List<GameObject>();
	
	// Use this for initialization
	void Start () {
		foreach (Transform child in transform) {
			if ( child.gameObject != gameObject ) {
				childObjects.Add(child.gameObject);
			}
		}

		// Sort the list
		if (layoutInY) {
			// Start reads childObjects[0], so it needs at least one child.
			childObjects.Sort( (GameObject a, GameObject b) => { return a.transform.localPosition.y.CompareTo(b.transform.localPosition.y); } );
			// Example: children at -100, 0 and 100 give a centre of 0 and a span of 200.
			center = (childObjects[0].transform.localPosition.y + childObjects [childObjects.Count-1].transform.localPosition.y) * 0.5f;
			minSpacing = childObjects[childObjects.Count-1].transform.localPosition.y - childObjects[0].transform.localPosition.y;
		} else {
			childObjects.Sort( (GameObject a, GameObject b) => { return a.transform.localPosition.x.CompareTo(b.transform.localPosition.x); } );
			center = (childObjects[0].transform.localPosition.x + childObjects [childObjects.Count-1].transform.localPosition.x) * 0.5f;
			minSpacing = childObjects[childObjects.Count-1].transform.localPosition.x - childObjects[0].transform.localPosition.x;
		}
		if (childObjects.Count > 1) {
			// The span divided by the gap count gives 200 / 2 = 100 in that example. With a single
			// child the spacing stays 0.
			minSpacing /= (childObjects.Count - 1);
		}

	}
	
	// Update is called once per frame
	void Update () {
		int activeChildObjects = 0;
		foreach (GameObject o in childObjects) {
			if ( o.activeSelf ) {
				activeChildObjects++;
			}
		}

		int gapCount = activeChildObjects - 1;

		if ( activeChildObjects == 0 ) {
			return;
		}

		// Example: 3 children, base spacing 100, multiplier 20 and one hidden child give spacing
		// 120 and length 120, so start is -60 and the active children land at -60 and 60.
		float spacing = minSpacing + spaceMultiplier * (childObjects.Count - activeChildObjects);
		float length = spacing * gapCount;
		float start = center - length * 0.5f;
		foreach (GameObject o in childObjects) {
			if ( o.activeSelf ) {
				if (layoutInY) {
					o.transform.localPosition = new Vector3(o.transform.localPosition.x, start, o.transform.localPosition.z);
				} else {
					o.transform.localPosition = new Vector3(start, o.transform.localPosition.y, o.transform.localPosition.z);
				}
				start += spacing;
			}
		}

	}
}
