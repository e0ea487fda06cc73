/*
 * Shows up to four lobby character models, one per player slot, each visible only while its slot
 * is used locally or by another client. Each frame their body, helmet and face colours ease toward
 * the slot's colours. When removeGapsAndGroupByTeams is set, visible models are packed left to
 * right; in team versus they are grouped into two teams with a label centred between them, and the
 * second team's aim is mirrored. Start measures spacing from the first two models and Update
 * indexes four, so models needs at least four entries.
 */
using System.Collections.ObjectModel;
using System.Linq;
using UnityEngine;

public class ColorModels : MonoBehaviour
{
    public CharacterColor[] models;
    public bool removeGapsAndGroupByTeams;
    public Transform versusLabel;

    // aim towards top right corner of camera
    static Vector2 aim = new Vector2(1.91f, 0.51f).normalized;

    private float modelStartX;
    private float modelOffsetX;

    void Start()
    {
        // Spacing comes from the scene layout: models placed at x 0 and 2 give a start of 0 and an
        // offset of 2.
        modelStartX = models[0].transform.localPosition.x;
        modelOffsetX = models[1].transform.localPosition.x - modelStartX;
    }

    void OnEnable()
    {
        foreach (var m in models) {
            m.faceColor = CharacterColors.RandomFaceColor();
        }
    }

    void Update()
    {
        var versus = LobbyGameMode.Mode == GameMode.TeamVersus;
        var x = modelStartX;

        for (var i = 0; i < 4; i++)
        {
            bool usedLocally = ControlAssignment.LobbyInputsForPlayer(i).Any(input => input.IsAvailable());
            bool usedRemotely = PlayerSlotAssignments.SlotAssignedToAnotherClient(i);
            bool used = usedLocally || usedRemotely;

            var m = models[i];
            m.gameObject.SetActive(used);
            if (!used) continue;

            var pc = usedRemotely ? RemoteColorAssignments.GetPlayerColors(i) : ControlAssignment.GetPlayerColors(i);

            // At 60 fps this is 0.25, closing a quarter of the remaining gap per frame; frames
            // longer than 1/15 s snap to the target because Color.Lerp clamps.
            float factor = 15f * Time.deltaTime;
            m.bodyColor = Color.Lerp(m.bodyColor, pc.BodyOrDefaultForPlayer(i), factor);
            m.helmetColor = Color.Lerp(m.helmetColor, pc.HelmetOrMatchingForPlayer(i), factor);
            // A null face keeps the current colour, which OnEnable randomised.
            m.faceColor = Color.Lerp(m.faceColor, pc.Face ?? m.faceColor, factor);

            // In versus the team pass below sets positions, so packing here is skipped.
            if (removeGapsAndGroupByTeams && !versus) {
                SetLocalX(m.transform, x);
                x += modelOffsetX;
            }
            m.GetComponentInChildren<EnemyCharacterInput>().RelativeAim = aim;
        }

        if (removeGapsAndGroupByTeams && versus)
        {
            x = modelStartX;
            for (int i = 0; i < 2; i += 1) {
                ReadOnlyCollection<int> team = LobbyTeams.GetTeam(i);
                for (int teamIndex = 0, teamMax = team.Count; teamIndex < teamMax; ++teamIndex)
                {
                    var playerIndex = team[teamIndex];
                    var m = models[playerIndex];

                    // Models hidden by the first loop this frame are skipped, so they leave no
                    // gap.
                    if (!m.gameObject.activeSelf) continue;

                    SetLocalX(m.transform, x);

                    var a = aim;
                    if (i == 1)
                    {
                        // Mirroring aim horizontally makes the second team face the other way.
                        a.x *= -1;
                    }
                    m.GetComponentInChildren<EnemyCharacterInput>().RelativeAim = a;

                    x += modelOffsetX;
                }
                if (i == 0) {
                    float versusSpacing = modelOffsetX * 1.1f;
                    if (versusLabel != null)
                    {
                        versusLabel.gameObject.SetActive(true);
                        var p = versusLabel.position;
                        // x - modelOffsetX is the last team-0 model and x + versusSpacing is where
                        // team 1 starts; with start 0, offset 2 and two team-0 models, x is 4, so
                        // the label sits at (2 + 6.2) / 2 = 4.1.
                        versusLabel.position = new Vector3((x - modelOffsetX + x + versusSpacing) / 2f, p.y, p.z);
                    }
                    x += versusSpacing;
                }
            }
        }
        else if (versusLabel != null)
        {
            versusLabel.gameObject.SetActive(false);
        }
    }

    static void SetLocalX(Transform t, float x)
    {
        var p = t.localPosition;
        // Positions already within 0.1 of the target are left unchanged.
        if (Mathf.Abs(p.x - x) < 0.1f) return;
        p.x = x;
        t.localPosition = p;
    }
}
