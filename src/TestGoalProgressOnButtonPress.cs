/*
 * Reports progress on goal 0 to the Goals singleton each time the attached Button is pressed.
 */
using UnityEngine;

public class TestGoalProgressOnButtonPress : MonoBehaviour
{
	void Start()
	{
		GetComponent<Button>().Pressed += () => Goals.Instance.GoalDone(0, "office all destroyed", null);
	}
}
