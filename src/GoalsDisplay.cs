/*
 * Lists the goals of one category as rows of name and description, then each frame draws one
 * progress marker per locally active player beside every goal. Awake builds the rows once from a
 * template and records each row's name transform. Update uses those transforms both to shift names
 * right by the local player count and to find where each marker goes. A marker is a flat bar when
 * the goal is not started, a very short thick line when done, and a partial circle outline
 * otherwise.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using UnityEngine;

public class GoalsDisplay : MonoBehaviour
{
    public string categoryID;
    public GameObject rowPrototype;
    public Transform startPosition;
    public LinesRenderer linesRenderer;

    private Transform[] goalNameTransforms;
    private ReadOnlyCollection<GoalSpec> categoryGoals;

	private void Awake()
	{
        // Copied into a list so the filter runs once, and rows and progress lookups share one
        // index order.
        categoryGoals = new List<GoalSpec>(Goals.Instance.GetGoals().Where(
            goal => goal.Category.ID == categoryID
        )).AsReadOnly();

        goalNameTransforms = new Transform[categoryGoals.Count()];

        var rowPosition = startPosition.localPosition;
        // Rows are placed under this object's parent, beside it rather than inside it.
        var rowParent = transform.parent;

        int i = 0;
        foreach (var goal in categoryGoals)
        {
            var instance = Instantiate(rowPrototype);
            instance.SetActive(true);
            var instanceTransform = instance.transform;
            instanceTransform.parent = rowParent;
            instanceTransform.localPosition = rowPosition;

            var nameTransform = instanceTransform.Find("Name");
            goalNameTransforms[i] = nameTransform;

            var nameLabel = nameTransform.GetComponent<tk2dTextMesh>();
            var descriptionLabel = instanceTransform.Find("Description").GetComponent<tk2dTextMesh>();

            nameLabel.text = goal.DisplayName;
            descriptionLabel.text = goal.Description;
            
            var formattedDescription = descriptionLabel.FormatText(descriptionLabel.text);
            // Counts lines after word wrapping: newline count plus one, so an unwrapped
            // description counts as one line.
            var formattedLineCount = formattedDescription.Count(c => c == '\n') + 1;

            // Height grows with the label scales and the wrapped line count. Example with both
            // scales at 0.1 and two description lines: (0.1 + 0.2) * 3.25 + 0.3 = 1.275.
            var rowHeight =
                (nameLabel.scale.y + formattedLineCount * descriptionLabel.scale.y) * 3.25f
                + 0.3f;

            rowPosition.y -= rowHeight;

            i++;
        }

        // Hides the template after all copies are made; each copy was activated on its own.
        rowPrototype.SetActive(false);
	}

	private void Update()
	{
        const int goalLineSegmentCount = 4;

        var goalCount = goalNameTransforms.Length;

        for (int i = 0; i < goalCount; i++)
        {
            var nameTransform = goalNameTransforms[i];
            var nameTransformPosition = nameTransform.localPosition;
            // Shifts every name right by 1.2 per local player to leave one marker column per
            // player.
            nameTransformPosition.x = ControlAssignment.LocalPlayerCount() * 1.2f;
            nameTransform.localPosition = nameTransformPosition;
        }

        var linePositionOffset = new Vector3(
            0.6f,
            0.94000006f,
            -0.1f
        );

        // Each active local player gets the next 1.2-wide column, starting at x offset 0.6;
        // inactive slots take no column because the offset only advances after drawing.
        foreach (var player in Enumerable.Range(0, 4))
        {
            if (!ControlAssignment.IsPlayerActiveLocally(player))
                continue;

            var levelCount = Goals.CampaignLevelCount;
            // One full circle split into 4 segments per campaign level, so each finished level
            // adds 1 / levelCount of a turn in 4 short segments.
            var segmentAngleDelta = 2 * Mathf.PI / (levelCount * goalLineSegmentCount);
            var playerColor = ControlAssignment.GetPlayerColors(player).BodyOrDefaultForPlayer(player);

            for (int i = 0; i < goalCount; i++)
            {
                var goalNameTransform = goalNameTransforms[i];
                var rowTransform = goalNameTransform.parent;
                // The marker sits at a fixed offset from the goal's row, not from its shifted
                // name.
                var linePosition = rowTransform.localPosition + linePositionOffset;

                var progress = Goals.Instance.GetProgress(
                    PlayerSlotAssignments.SlotPlayerID(player),
                    categoryGoals[i]
                );

                if (!progress.IsStarted)
                {
                    // Hasn't been started: draw a short flat line
                    linesRenderer.AddLineWithShadow(
                        linePosition - new Vector3(0.45f, 0),
                        linePosition + new Vector3(0.45f, 0),
                        thickness: 0.15f,
                        color: playerColor
                    );
                }
                else if (progress.IsDone)
                {
                    // It's done: draw a complete ring
                    const float size = 1.05f;
                    linesRenderer.AddLineWithShadow(
                        linePosition,
                        linePosition + new Vector3(0.001f, 0, 0),
                        thickness: size,
                        color: playerColor
                    );
                }
                else
                {
                    // It's running: Draw an increasing ring that indicates the progress
                    // so far
                    var allLevelProgress = (AllLevelGoalProgress)progress;
                    // The cast expects started but unfinished progress to be AllLevelGoalProgress;
                    // any other type throws InvalidCastException.
                    var segmentsDone = allLevelProgress.GetLevelDoneCount();
                    var from = Vector3.zero;

                    // Draws a spoke from the centre to the top (angle 0), then an arc clockwise
                    // over segmentsDone * 4 steps, with sin for x and cos for y. Example: with 5
                    // levels and 2 done, each step is 18 degrees and the arc ends at 144 degrees.
                    for (int segment = 0;
                         segment <= segmentsDone * goalLineSegmentCount;
                         segment++)
                    {
                        var a = segment * segmentAngleDelta;
                        var to = new Vector3(Mathf.Sin(a) * 0.45f, Mathf.Cos(a) * 0.45f);
                        linesRenderer.AddLineWithShadow(
                            linePosition + from,
                            linePosition + to,
                            thickness: 0.15f,
                            color: playerColor
                        );
                        from = to;
                    }

                    // Closes the outline with a line back to the centre, giving a pie-slice shape.
                    linesRenderer.AddLineWithShadow(
                        linePosition + from,
                        linePosition,

                        thickness: 0.15f,
                        color: playerColor
                    );
                }
            }

            linePositionOffset.x += 1.2f;
        }
	}
}
