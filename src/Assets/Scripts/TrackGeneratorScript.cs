using UnityEngine;
using System.Collections.Generic;

// Lays an endless track of sections ahead of the player and recycles the ones left behind
public class TrackGeneratorScript : MonoBehaviour {

	public TrackSectionScript sectionPrefab;
	public float sectionLength = 10.0f;
	public int numberOfSections = 12;
	public int sectionsBehind = 2;
	public int clearSectionsAtStart = 3;
	public float minObstacleChance = 0.3f;	// chance of an obstacle at difficulty 0
	public float maxObstacleChance = 0.9f;	// chance of an obstacle at full difficulty
	public float tokenChance = 0.3f;

	private List<TrackSectionScript> sections = new List<TrackSectionScript>();
	private int nextSectionIndex;

	public static TrackGeneratorScript instance { get; private set; }

	void Awake() {
		if(instance != null) {
			Destroy(gameObject);
			return;
		}
		instance = this;
		for(int i = 0; i < numberOfSections; i++) {
			TrackSectionScript section = Instantiate(sectionPrefab);
			section.transform.SetParent(transform, false);
			sections.Add(section);
		}
	}

	void Update() {
		// move the sections that the player has passed to the front
		float playerZ = GameSceneScript.instance.playerRunner.transform.position.z;
		// The list stays ordered by z because recycled sections go to the end with ever higher
		// indices, so sections[0] is the rearmost. With length 10 and 2 behind, the section at z 0
		// moves once the player passes z 20.
		while(sections[0].transform.position.z + sectionLength * sectionsBehind < playerZ) {
			TrackSectionScript section = sections[0];
			sections.RemoveAt(0);
			LaySection(section, GameSceneScript.instance.Difficulty());
			sections.Add(section);
		}
	}

	// lays a fresh track, as easy as the start of a run
	public void Reset() {
		nextSectionIndex = 0;
		foreach(TrackSectionScript section in sections) {
			LaySection(section, 0.0f);
		}
	}

	private void LaySection(TrackSectionScript section, float difficulty) {
		// Indices only grow until Reset, so each section is laid one length further than the last.
		int index = nextSectionIndex++;
		section.transform.position = transform.position + new Vector3(0.0f, 0.0f, index * sectionLength);
		// For example, difficulty 0.5 gives 0.6 with the default chances.
		float obstacleChance = Mathf.Lerp(minObstacleChance, maxObstacleChance, difficulty);
		// Only the first clearSectionsAtStart sections after a Reset are kept free of obstacles.
		bool obstacle = index >= clearSectionsAtStart && RandomExt.Range(0.0f, 1.0f) < obstacleChance;
		section.Setup(obstacle, (TrackSectionScript.EObstacle)RandomExt.Range(0, 3), RandomExt.Range(0.0f, 1.0f) < tokenChance);
	}

	public TrackSectionScript GetTrackSectionFromPosition(Vector3 position) {
		foreach(TrackSectionScript section in sections) {
			float offset = position.z - section.transform.position.z;
			// This is a half-open window centred on the section. For example, a section at z 20 of
			// length 10 covers 15 up to but not including 25.
			if(offset >= -sectionLength * 0.5f && offset < sectionLength * 0.5f) {
				return section;
			}
		}
		return null;
	}
}
