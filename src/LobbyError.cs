using UnityEngine;

/// <summary>
/// A lobby screen that shows an error until its button is pressed, then returns to the screen that
/// raised it.
/// </summary>
public class LobbyError : MonoBehaviour
{
    public tk2dTextMesh messageLabel;
    public Button okButton;

    private string ownMessage;
    private GameObject returnTo;

    private void Awake()
    {
        ownMessage = messageLabel.text;
        okButton.Pressed += () =>
        {
            gameObject.SetActive(false);
            returnTo.SetActive(true);
        };
    }

    /// <summary>
    /// A null message shows the screen's own text, such as the starter edition's restrictions.
    /// </summary>
    public void ShowErrorAndReturnTo(string message, GameObject returnTo)
    {
        this.returnTo = returnTo;
        // Activated first: Awake reads the screen's own text on the first showing.
        gameObject.SetActive(true);
        messageLabel.text = message ?? ownMessage;
    }
}
