/*
 * Ends a level when something enters this object's trigger. It scores 1 to 3 stars from the whole
 * seconds elapsed. Start reads the current group and level from LevelManager.
 * CheckAndUnlockNextLevelInGroup then unlocks the next level or group, moves the current pointer
 * and shows the next-level or congratulations object. Only a better star count is saved.
 */
using UnityEngine;
using JalbeNor;
using CylaLia;

public class ExampleScript : MonoBehaviour {

	public GameObject nextlevel;
	public GUITexture congratulations;
	public GUITexture failed;
	public int starsNumber;

	public bool showNextLevelButton = true;
	public float secondsToWaitScore3Stars = 5; //sec
	public float secondsToWaitScore2Stars = 10; //sec
	private float reactionTime;
	private float roundedRT;
	private int sumAllLevelsToActualGroup;
	private int currentGroup = 3;
	private int lastUnlocked = 1;
	private int levelsCount = 5;
	private int currentLevel = 1;
	
	void Start()
	{
		// Thresholds grow with the scene index minus 3, by 2 at 5 and one more at each of 20 and
		// 40. For example, index 25 gives 22, so 5/10 become 8/13.
		if (Application.loadedLevel-3 >= 5)
		{
			secondsToWaitScore3Stars = secondsToWaitScore3Stars + 2;
			secondsToWaitScore2Stars = secondsToWaitScore2Stars + 2;
			if (Application.loadedLevel-3 >= 20)
			{
				secondsToWaitScore3Stars = secondsToWaitScore3Stars + 1;
				secondsToWaitScore2Stars = secondsToWaitScore2Stars + 1;
			}
			if (Application.loadedLevel-3 >= 40)
			{
				secondsToWaitScore3Stars = secondsToWaitScore3Stars + 1;
				secondsToWaitScore2Stars = secondsToWaitScore2Stars + 1;
			}
		}
	    
		//on every start, variable must be set
		currentGroup = LevelManager.GetCurrentGroup();
		lastUnlocked = LevelManager.GetLastUnlockedLevelInGroup(currentGroup);
		levelsCount = LevelManager.GetLevelsCountInGroup (currentGroup);
		currentLevel = LevelManager.GetCurrentLevelInCurrentGroup();
	}

	/// <summary>
	/// Any collider entering completes the level, and the object that entered is destroyed.
	/// </summary>
	void OnTriggerEnter(Collider fellDownObject)
	{
		
		CheckAndUnlockNextLevelInGroup(showNextLevelButton);
		Destroy(fellDownObject.gameObject);
	}

	void Update()
	{
		reactionTime += Time.deltaTime;
		// Flooring means 4.9 seconds counts as 4.
		roundedRT = Mathf.Floor(reactionTime);
	}

	void CheckAndUnlockNextLevelInGroup(bool showNextLevelButton)
	{
		calculateStarsNumbers();
		//calculate count levels up to actual group
		for (int i = 1; i <= currentGroup; i++) {
			// Adds the level counts of groups 1 through currentGroup to the field, which is not
			// reset between calls.
			sumAllLevelsToActualGroup = sumAllLevelsToActualGroup + LevelManager.GetLevelsCountInGroup(i);
		}

		//continoues for next level in group
		if(currentLevel < levelsCount && lastUnlocked == currentLevel)
		{
			LevelManager.UnlockNextLevelInGroup(currentGroup, (currentLevel + 1));
			LevelManager.SetCurrentLevelInCurrentGroup(currentLevel + 1);
			if(showNextLevelButton) nextlevel.SetActive(true);
		}
		//continoues for next group
		else if(currentLevel == levelsCount)
		{
			LevelManager.UnlockNextLevelInGroup(currentGroup, (currentLevel + 1));
			if(!LevelManager.IsGroupCoomingSoon(currentGroup + 1))
			{
				if(!LevelManager.IsUnlockedGroup(currentGroup + 1) ) {
				   LevelManager.UnlockGroup(currentGroup + 1);
				   LevelManager.UnlockNextLevelInGroup(currentGroup + 1,1);
				}

				CylaLia.PlayerPrefs.SetInt(LevelManager.CURRENT_GROUP_LEVEL_TAG, currentGroup + 1);
				LevelManager.SetCurrentLevelInCurrentGroup(1);
				if(showNextLevelButton) nextlevel.SetActive(true);
			}
			else
			{
				congratulations.enabled = true;
			}
		}
		//continoues only for current group, next level will be unlocked, evenif the level was played (still unlocked)
		else
		{
			LevelManager.SetCurrentLevelInCurrentGroup(currentLevel + 1);
			if(showNextLevelButton) nextlevel.SetActive(true);
		}

        setScoredStarsNumbers(currentGroup, currentLevel);
	}

	void calculateStarsNumbers()
	{
		// With 5 and 10 seconds, a floored 4 gives 3 stars, 7 gives 2, and exactly 10 gives 1,
		// because the comparisons are strict.
		if(roundedRT < secondsToWaitScore3Stars)
		{
			starsNumber = 3;
		}
		else if (roundedRT < secondsToWaitScore2Stars)
		{
			starsNumber = 2;
		}
		else
		{
			starsNumber = 1;
		}
	}

	void setScoredStarsNumbers(int groupNumber, int levelNumber)
	{
		int oldStarsNumber = LevelManager.GetStars(groupNumber, levelNumber);
		// Equal or lower results keep the stored count.
		if(oldStarsNumber < starsNumber)
		{
			LevelManager.SetStars(groupNumber, levelNumber, starsNumber);
		}	
	}
}
