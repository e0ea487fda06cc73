// The start: loads the boot scene and steps the game one frame per line of standard input, printing
// what the game did. A line lists what is held during its frame, separated by spaces:
//   engine key names with '+' for spaces: d, space, left+shift, return, mouse+0 (left mouse button)
//   @x,y        moves the mouse to that screen point (pixels from the bottom left; aim follows it)
//   click:Name  clicks the lobby button of that name before the frame
// Anything not listed on a line is released. Input ends when standard input ends.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

static class Program
{
    static int frame;

    static void Print(string text)
    {
        Console.WriteLine("frame {0,4}: {1}", frame, text);
    }

    static void Main()
    {
        Scenes.RegisterAll();
        Application.LoadLevel(0);
        var held = new HashSet<string>();
        var projectiles = new HashSet<Projectile>();
        var healths = new HashSet<Health>();
        string scene = null;
        int slot = -1, shots = 0;
        Vector2? shown = null;
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            frame++;
            var keys = new HashSet<string>();
            foreach (var token in line.Split(' ', StringSplitOptions.RemoveEmptyEntries))
            {
                if (token.StartsWith("@"))
                {
                    var xy = token.Substring(1).Split(',').Select(s => float.Parse(s, CultureInfo.InvariantCulture)).ToArray();
                    Input.mousePosition = new Vector3(xy[0], xy[1], 0);
                }
                else if (token.StartsWith("click:"))
                {
                    var item = Object.FindObjectsOfType<tk2dUIItem>().First(i => i.name == token.Substring(6));
                    Print("click " + item.name);
                    item.Press();
                    item.Release();
                }
                else
                    keys.Add(token.Replace('+', ' '));
            }
            foreach (var key in held.Except(keys))
                Input.SetKey(key, false);
            foreach (var key in keys)
                Input.SetKey(key, true);
            held = keys;

            Host.Step();

            if (Application.loadedLevelName != scene)
            {
                scene = Application.loadedLevelName;
                Print(Application.loadedLevel <= 1 ? "scene " + scene : "level started: " + LevelLoader.Mode + " " + scene);
            }
            int keyboardSlot = ControlAssignment.LocalPlayerCount() == 0 ? -1 : Enumerable.Range(0, 4).FirstOrDefault(
                i => ControlAssignment.LobbyInputsForPlayer(i).Any(input => input.CurrentProcessor is ControlTypes.KeyboardAndMouseProcessor), -1);
            if (keyboardSlot != slot)
            {
                slot = keyboardSlot;
                Print(slot == -1 ? "keyboard player: not in a slot" : "keyboard player: lobby slot " + (slot + 1));
            }
            foreach (var health in Object.FindObjectsOfType<Health>())
                if (healths.Add(health))
                    health.Damaged += amount => Print(string.Format(CultureInfo.InvariantCulture, "{0} took {1} damage, {2} left", health.name, amount, health.Remaining));
            var avatar = Player.ActivePlayers.Count == 0 ? null : Player.ActivePlayers[0].Avatar;
            if (avatar != null)
            {
                Vector2 position = avatar.transform.position;
                if (shown == null || (position - shown.Value).magnitude >= 1)
                {
                    Print((shown == null ? "character spawned at " : "character at ") + position);
                    shown = position;
                }
            }
            projectiles.RemoveWhere(p => p == null || !p.gameObject.activeInHierarchy);
            foreach (var projectile in Object.FindObjectsOfType<Projectile>())
                if (projectiles.Add(projectile))
                    Print("shot " + ++shots + " from " + (Vector2)projectile.transform.position + " towards " + (Vector2)projectile.transform.right);
        }
        Print("input ended; " + shots + " shots");
    }
}
