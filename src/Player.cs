/*
 * Defines the identity used for players across platforms and the component that links a player to
 * the characters and vehicles it controls. PlayerID equates players by platform and ID only, and
 * can be written to and read from binary streams. A Player's owner spawns an avatar and requests
 * control of it. Once both a controlled slot and the player details are known, SetUp colours the
 * slot, assigns its layer and fills the HUD panels, and the first slot becomes the Avatar. When
 * control of another slot is lost, Update moves the avatar to the disembarkment point, shows it
 * and reclaims it.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using UnityEngine;

public struct PlayerID : System.IComparable, System.IComparable<PlayerID> {
    /// <summary>
    /// Uses the signed-in social user's id and name when authenticated, otherwise an anonymous
    /// local ID for the given index.
    /// </summary>
    public static PlayerID GetLoggedIn(int playerIndex) {
        var localUser = Social.localUser;
        if (localUser.authenticated) {
            return new PlayerID {
                Platform = Platforms.GOOGLE_PLAY_GAMES,
                ID = localUser.id,
                LastKnownName = localUser.userName,
            };
        } else {
            return GetAnonymousLocal(playerIndex);
        }
    }

    public static PlayerID GetAnonymousLocal(int playerIndex) {
        // A null Platform marks a local player; index 0 is named "Player 1".
        return new PlayerID {
            Platform = null,
            ID = Utility.ToInvariantString(playerIndex),
            LastKnownName = "Player " + (playerIndex + 1),
        };
    }

    struct Platforms {
        public const string STEAM = "Steam";
        public const string GAME_CENTER = "Game Center";
        public const string GOOGLE_PLAY_GAMES = "Google Play Games";
    }

    public string Platform { get; private set; }
    public string ID { get; private set; }
    public string GetName() {
        // Only GOOGLE_PLAY_GAMES IDs refresh LastKnownName, and only when SocialManager returns a
        // non-null name; "Unknown" is the fallback.
        if (Platform == Platforms.GOOGLE_PLAY_GAMES) {
            var name = SocialManager.GetName(ID);
            if (name != null)
                LastKnownName = name;
        }
        return LastKnownName ?? "Unknown";
    }
    string LastKnownName { get; set; }

    public override bool Equals(object other) {
        if (!(other is PlayerID))
            return false;
        // Equality ignores LastKnownName, so the same account under two names counts as one
        // player.
        return this == (PlayerID)other;
    }

    public override int GetHashCode() {
        int hash = 17;
        unchecked {
            // Null strings hash like empty ones; unchecked lets the multiplication wrap on
            // overflow.
            hash = hash * 486187739 + (Platform ?? string.Empty).GetHashCode();
            hash = hash * 486187739 + (ID ?? string.Empty).GetHashCode();
        }
        return hash;
    }

    public int CompareTo(object other) {
        // Throws for null or any other type because of the unboxing cast.
        return CompareTo((PlayerID)other);
    }

    public int CompareTo(PlayerID other) {
        // Platform players sort before local ones, and any two local IDs compare equal whatever
        // their ID; platform players then order by platform name, then by ID.
        var thisIsLocal = Platform == null;
        var otherIsLocal = other.Platform == null;
        if (thisIsLocal)
            return otherIsLocal ? 0 : 1;
        if (otherIsLocal)
            return -1;
        var platformCompare = Platform.CompareTo(other.Platform);
        if (platformCompare != 0)
            return platformCompare;
        return ID.CompareTo(other.ID);
    }

    /// <summary>
    /// Each string is written as a presence flag plus its value, so nulls round-trip; Deserialize
    /// must read the three in the same order.
    /// </summary>
    public void Serialize(System.IO.BinaryWriter writer) {
        SerializeStringOrNull(writer, Platform);
        SerializeStringOrNull(writer, ID);
        SerializeStringOrNull(writer, LastKnownName);
    }

    public static PlayerID Deserialize(System.IO.BinaryReader reader) {
        return new PlayerID {
            Platform = DeserializeStringOrNull(reader),
            ID = DeserializeStringOrNull(reader),
            LastKnownName = DeserializeStringOrNull(reader),
        };
    }

    static void SerializeStringOrNull(System.IO.BinaryWriter writer, string s) {
        var hasValue = s != null;
        writer.Write(hasValue);
        if (hasValue)
            writer.Write(s);
    }

    static string DeserializeStringOrNull(System.IO.BinaryReader reader) {
        return reader.ReadBoolean() ? reader.ReadString() : null;
    }

    public static bool operator ==(PlayerID a, PlayerID b) {
        return a.Platform == b.Platform && a.ID == b.ID;
    }

    public static bool operator !=(PlayerID a, PlayerID b) {
        return !(a == b);
    }
}

public class Player : MonoBehaviour {
    /// <summary>
    /// Filled by OnEnable and emptied by OnDisable; ActivePlayers wraps this same list, so it shows
    /// changes without copying.
    /// </summary>
    static List<Player> activePlayers = new List<Player>(4);
    public static ReadOnlyCollection<Player> ActivePlayers { get; private set; }

    static Player() {
        ActivePlayers = new ReadOnlyCollection<Player>(activePlayers);
    }

    public ControlSlot Controlling { get; private set; }
    public ControlSlot Avatar { get; private set; }

    public int PlayerIndex { get; private set; }
    public int TeamIndex { get; private set; }
    public CharacterColors Colors { get; private set; }

    public GameObject avatarPrefab;
    NetworkView networkView;
    /// <summary>
    /// Index of this player's HUD panel; stays -1 until SetUp runs.
    /// </summary>
    int playerInfoPosition = -1;

    void Awake() {
        networkView = GetComponent<NetworkView>();
        // -1 marks details not yet received; SetControlled uses it to defer SetUp.
        PlayerIndex = -1;
    }

    bool mine;
    void Start() {
        // Only the owning peer, or every player when offline, spawns the avatar and runs Update's
        // control logic.
        mine = NetworkUtility.Offline || networkView.isMine;
        if (mine) {
            var t = transform;
            var avatarSlot = NetworkUtility.Instantiate(avatarPrefab, t.position, t.rotation, (int)NetworkUtility.Groups.Default);
            var avatarSlotComponent = avatarSlot.GetComponent<ControlSlot>();
            avatarSlotComponent.SendRequestForControlFrom(gameObject);
        }
    }

    void OnEnable() {
        activePlayers.Add(this);
    }

    void OnDisable() {
        activePlayers.Remove(this);
        // Before SetUp the player has no panels to hide.
        if (playerInfoPosition < 0)
            return;
        var playerInfo = GetPlayerInfo();
        if (playerInfo != null) {
            playerInfo.SetActive(false);
        }
        if (LevelLoader.Mode == GameMode.TeamVersus) {
            var teamVersusScoreUI = GetTeamInfo();
            if (teamVersusScoreUI != null)
                teamVersusScoreUI.GetComponent<TeamVersusScoreUI>().RemovePlayer(this);
        }
    }

    Transform disembarkmentPoint;
    void RelinquishControlExceptFor(GameObject controlled) {
        var thisControlSlot = Controlling;
        if (thisControlSlot != null) {
            // Asking for the slot already controlled does nothing.
            if (thisControlSlot.gameObject == controlled)
                return;
            var thisAvatar = Avatar;
            // Leaving the avatar hides it on every peer; leaving any other slot releases that
            // slot.
            if (thisControlSlot == thisAvatar) {
                // We wouldn't want the player's avatar to stick around in the
                // world after it becomes disembarked!
                if (NetworkUtility.Offline) {
                    thisAvatar.gameObject.SetActive(false);
                } else {
                    networkView.RPC("SetAvatarActive", RPCMode.Others, false);
                    SetAvatarActive(false);
                }
            } else {
                thisControlSlot.RelinquishControl();
            }
        }
        SetControlled(controlled);
    }

    void SetControlled(GameObject controlled) {
        Controlling = controlled.GetComponent<ControlSlot>();
        // Looked up on the controlled object's root and may be null, in which case Update leaves
        // the avatar where it was.
        disembarkmentPoint = controlled.transform.root.Find("Disembarkment Point");
        // SetUp needs both the controlled slot and the player details; whichever of SetControlled
        // or SetPlayerDetails comes second runs it.
        if (PlayerIndex != -1) {
            SetUp();
        }
    }

    [RPC]
    void SetPlayerDetails(int playerIndex, int teamIndex,
                          float bodyR, float bodyG, float bodyB,
                          float helmetR, float helmetG, float helmetB,
                          float faceR, float faceG, float faceB,
                          NetworkMessageInfo info) {
        // Ignores calls not sent by this view's owner; the colours arrive as nine floats and are
        // rebuilt into three Colors.
        if (!NetworkUtility.IsFromOwner(info, networkView))
            return;
        SetPlayerDetails(playerIndex, teamIndex, new CharacterColors(new Color(bodyR, bodyG, bodyB), new Color(helmetR, helmetG, helmetB), new Color(faceR, faceG, faceB)));
    }

    public void SetPlayerDetails(int playerIndex, int teamIndex, CharacterColors colors) {
        PlayerIndex = playerIndex;
        TeamIndex = teamIndex;
        Colors = colors;

        if (Controlling != null) {
            SetUp();
        }
    }

    public static void SetLayer(GameObject avatarRoot, int layer) {
        Utility.SetLayerIncludingAllChildren(avatarRoot, layer);
    }

    void SetUp() {
        var controlling = Controlling.gameObject;
        var characterColor = controlling.GetComponent<CharacterColor>();
        var colors = Colors;
        if (characterColor != null) {
            characterColor.SetColors(colors);
            controlling.GetComponent<FlashCharacterOnDamage>().Start();
        }
        var health = controlling.GetComponentInParent<Health>();
        var lives = GetComponent<Lives>();
        if (lives != null) {
            // Lives are linked only in campaign and only for the first slot controlled, which is the
            // avatar; other modes drop the Lives component.
            if (LevelLoader.Mode == GameMode.Campaign) {
                if (health != null)
                    if (Avatar == null)
                        health.LinkTo(lives);
            } else {
                Destroy(lives);
                lives = null;
            }
        }
        // Only if we are a single player game or this is the initial vehicle do
        // we want to render everything out of sight.
        SetLayer(controlling, Avatar == Controlling || Avatar == null ? Utility.Layers.Team(TeamIndex) : Utility.Layers.TeamVehicles(TeamIndex));

        // In TeamVersus the panel position comes from grouping players by team, otherwise it is
        // the player index; panels are named from 1, so position 0 uses "Player 1".
        playerInfoPosition = LevelLoader.Mode == GameMode.TeamVersus ? LobbyTeams.GetPlayerPositionWhenGroupedByTeams(PlayerIndex) : PlayerIndex;
        var playerInfo = GetPlayerInfo();
        playerInfo.SetActive(true);
        playerInfo.GetComponent<HealthUI>().SetUp(lives, health, colors.Body.Value);
        playerInfo.GetComponent<VersusScoreUI>().SetUp(PlayerIndex, GetComponent<PlayerScore>());
        playerInfo.GetComponent<WeaponIndicatorUI>().SetUp(controlling.GetComponent<CharacterControl2D>());
        if (LevelLoader.Mode == GameMode.TeamVersus) {
            var teamVersusScoreUI = GetTeamInfo();
            teamVersusScoreUI.SetActive(true);
            teamVersusScoreUI.GetComponent<TeamVersusScoreUI>().AddPlayer(this);
        }
        // The first slot set up becomes the Avatar, which also makes later slots use the team
        // vehicle layer and skips lives linking for them.
        if (Avatar == null)
            Avatar = Controlling;
    }

    public GameObject GetPlayerInfo() {
        var permanentSystem = Utility.PermanentSystem;
        if (permanentSystem == null)
            return null;
        Transform playerInfoList = permanentSystem.Find("Player Info");
        return playerInfoList.Find("Player " + (playerInfoPosition + 1).ToString(CultureInfo.InvariantCulture)).gameObject;
    }

    GameObject GetTeamInfo() {
        var permanentSystem = Utility.PermanentSystem;
        if (permanentSystem == null)
            return null;
        Transform teamInfoList = permanentSystem.Find("Team Info/Offset");
        // Team panels are children of "Team Info/Offset", named by the player's team index.
        return teamInfoList.Find(LobbyTeams.TeamIndexForPlayer(PlayerIndex).ToString(CultureInfo.InvariantCulture)).gameObject;
    }

    void Update() {
        if (!mine) return;

        var avatar = Avatar;
        if (avatar != null) {
            var controllingNow = Controlling;
            // Fires when this player still points at a non-avatar slot that no longer reports
            // being controlled by it.
            if (controllingNow != null && avatar != controllingNow && !controllingNow.IsControlledBy(gameObject)) {
                // Clearing Controlling first stops this branch from running again every frame
                // until the avatar's control request completes.
                Controlling = null;
                var destination = (disembarkmentPoint != null) ? disembarkmentPoint.position : avatar.transform.position;

                if (NetworkUtility.Offline) {
                    MoveAvatarTo(destination);
                    avatar.gameObject.SetActive(true);
                } else {
                    // Online, each step is sent to the other peers, whose handlers accept it only
                    // from the owner, and is then applied directly here.
                    networkView.RPC("MoveAvatarTo", RPCMode.Others, destination);
                    MoveAvatarTo(destination);
                    networkView.RPC("SetAvatarActive", RPCMode.Others, true);
                    SetAvatarActive(true);
                }
                avatar.SendRequestForControlFrom(gameObject);
            }
        }
    }

    [RPC]
    void SetAvatarActive(bool active, NetworkMessageInfo info) {
        if (!NetworkUtility.IsFromOwner(info, networkView))
            return;
        SetAvatarActive(active);
    }

    void SetAvatarActive(bool active) {
        var avatar = Avatar;
        // Does nothing before the avatar exists.
        if (avatar == null)
            return;
        avatar.gameObject.SetActive(active);
    }

    [RPC]
    void MoveAvatarTo(Vector3 destination, NetworkMessageInfo info) {
        if (!NetworkUtility.IsFromOwner(info, networkView))
            return;
        MoveAvatarTo(destination);
    }

    void MoveAvatarTo(Vector3 destination) {
        var avatar = Avatar;
        if (avatar == null)
            return;
        var t = avatar.transform;
        // Only x and y move and the avatar keeps its own depth, so destination (3, 4, 9) with z -1
        // lands at (3, 4, -1).
        t.position = new Vector3(destination.x, destination.y, t.position.z);
    }
}
