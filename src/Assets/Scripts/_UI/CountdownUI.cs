/*
 * Shows the time left until a UTC moment in a Text and refreshes it about once a second.
 * initialize must run first: it caches the Text, stores the format, writes the first value and
 * activates the object. Update then redraws whenever at least one second of game time has passed.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class CountdownUI : MonoBehaviour
{
	private Text field;
	private DateTime endTime;

	private string formatString;

    private float timeOfLastUpdate;

	public void initialize (long endTicks, string formatString)
	{
		field = GetComponent<Text>();
		this.formatString = formatString;


		endTime = new DateTime(endTicks, DateTimeKind.Utc);

		setText();

		gameObject.SetActive(true);
	}

	private void Update ()
	{
        if (Time.time - timeOfLastUpdate >= 1)
        {
		    setText();
            timeOfLastUpdate = Time.time;
        }
	}

	private void setText ()
	{
		TimeSpan timeLeft = endTime - DateTime.UtcNow;
		if (timeLeft.Ticks >= 0)
        {
			// The format gets whole hours, minutes 0–59 and seconds 0–59. For 1 h 30 min 5 s left,
			// that is 1, 30, 5. Once the end time has passed, all three are 0.
			field.text = string.Format(formatString, 
			                                            Mathf.FloorToInt((float)timeLeft.TotalHours),
			                                            Mathf.FloorToInt((float)timeLeft.TotalMinutes % 60),
			                                            Mathf.FloorToInt((float)timeLeft.TotalSeconds % 60));
		}
        else
        {
			field.text = string.Format(formatString, 0, 0, 0);
		}
	}
}
