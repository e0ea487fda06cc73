/*
 * Drives the game mode menu: each mode button sets LobbyGameMode.Mode and activates the next
 * screen, but versus and team versus are gated. Update recomputes their availability every frame
 * from the player count and the starter-edition restrictions. A press on a mode that is not
 * available flashes its caption instead. Restrictions take precedence and open the restrictions
 * screen, which returns to this object.
 */
using System.Collections;
using UnityEngine;

public class GameModeSelect : MonoBehaviour
{
    public Button campaignButton;
    public Button versusButton;
    public Button teamVersusButton;
    public tk2dTextMesh campaignCaption;
    public tk2dTextMesh versusCaption;
    public tk2dTextMesh teamVersusCaption;

    public GameObject[] lockIcons;
    public LobbyError starterEditionRestrictionsScreen;

    public GameObject nextScreen;

    /// <summary>
    /// Recomputed each Update: versus needs at least two players and team versus at least three.
    /// </summary>
    private bool versusAvailable = true;
    private bool teamVersusAvailable = true;
    /// <summary>
    /// Captured from the versus caption in Start and used as the flash start colour for both gated
    /// captions.
    /// </summary>
    private Color normalCaptionTextColor;

	private void Start()
	{
        campaignButton.Pressed += () =>
        {
            LobbyGameMode.Mode = GameMode.Campaign;
            NextScreen();
        };

        versusButton.Pressed += () =>
        {
            // Restrictions win over availability: the restrictions screen is shown and returns to
            // this menu.
            if (Utility.StarterEditionRestrictionsInEffect)
            {
                starterEditionRestrictionsScreen.ShowErrorAndReturnTo(null, gameObject);
            }
            else if (versusAvailable)
            {
                LobbyGameMode.Mode = GameMode.Versus;
                NextScreen();
            }
            else
                PausableCoroutineRunner.StartPausableCoroutine(this, FlashBackAndForth(
                    versusCaption,
                    normalCaptionTextColor,
                    Utility.FlashingLabelColor
                ));
        };

        teamVersusButton.Pressed += () =>
        {
            if (Utility.StarterEditionRestrictionsInEffect)
            {
                starterEditionRestrictionsScreen.ShowErrorAndReturnTo(null, gameObject);
            }
            else if (teamVersusAvailable)
            {
                LobbyGameMode.Mode = GameMode.TeamVersus;
                NextScreen();
            }
            else
                PausableCoroutineRunner.StartPausableCoroutine(this, FlashBackAndForth(
                    teamVersusCaption,
                    normalCaptionTextColor,
                    Utility.FlashingLabelColor
                ));
        };

        normalCaptionTextColor = versusCaption.color;

        campaignCaption.text = string.Format("Play co-operatively with {0}-{1} players", 1, 4);
        versusCaption.text = string.Format("For {0}-{1} players, {2} frags to win", 2, 4, 10);
        teamVersusCaption.text = string.Format("For {0}-{1} players, {2} team frags to win", 3, 4, 10);
	}
	
	/// <summary>
	/// Marks the button of the currently chosen mode as the default each time the menu opens.
	/// </summary>
	private void OnEnable()
	{
        var mode = LobbyGameMode.Mode;
        campaignButton.isDefault = mode == GameMode.Campaign;
        versusButton.isDefault = mode == GameMode.Versus;
        teamVersusButton.isDefault = mode == GameMode.TeamVersus;
	}

    private void NextScreen()
    {
        nextScreen.gameObject.SetActive(true);
    }

	/// <summary>
	/// Lock icons follow the restriction flag every frame, and modes that are not available get the
	/// unavailable text colour while not highlighted.
	/// </summary>
	private void Update()
	{
        foreach (var icon in lockIcons)
            icon.SetActive(Utility.StarterEditionRestrictionsInEffect);

        var players = ControlAssignment.PlayerCount();
        versusAvailable = !Utility.StarterEditionRestrictionsInEffect && players > 1;
        teamVersusAvailable = !Utility.StarterEditionRestrictionsInEffect && players > 2;

        versusButton.UnhighlightedTextColor = versusAvailable ?
            Button.NormalTextColor : Button.UnavailableTextColor;
        
        teamVersusButton.UnhighlightedTextColor = teamVersusAvailable ?
            Button.NormalTextColor : Button.UnavailableTextColor;
	}

    /// <summary>
    /// Fades a label from startColor to midColor and back, each half lasting 0.15 seconds of frame
    /// time, about 0.3 seconds in all. Color.Lerp clamps its factor, so a last frame that
    /// overshoots still lands exactly on the end colour.
    /// </summary>
    public static IEnumerator FlashBackAndForth(tk2dTextMesh label, Color startColor, Color midColor)
    {
        const float halfDuration = 0.15f;
        
        for (int repeat = 0; repeat < 2; repeat++)
        {
            bool startToMid = repeat == 0;
            var color1 = startToMid ? startColor : midColor;
            var color2 = startToMid ? midColor : startColor;
            float timeRunning = 0;

            while (timeRunning < halfDuration)
            {
                timeRunning += Time.deltaTime;
                label.color = Color.Lerp(color1, color2, timeRunning / halfDuration);
                // Yields once per frame so the fade follows Time.deltaTime.
                yield return null;
            }
        }
    }
}
