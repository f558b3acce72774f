// One run of the game as the phone sees it: the scenes are registered, Loader is loaded, and typed
// commands become taps, typing, held sticks, keys and waits. Everything prints to the console.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Host
{
    public class Session
    {
        #region Fields

        /// <summary>
        /// Frames run at most while scene loads follow one another (Loader loads the menu, ...).
        /// </summary>
        private const int MaxSettleFrames = 20;

        /// <summary>
        /// Joysticks held by a stick command, with their direction, fired before every frame.
        /// </summary>
        private readonly Dictionary<ETCJoystick, Vector2> heldSticks = new Dictionary<ETCJoystick, Vector2>();

        /// <summary>
        /// Scenes built so far; a frame that raised it loaded a scene.
        /// </summary>
        private static int sceneLoads;

        private bool quitTyped;

        #endregion

        #region Properties

        /// <summary>
        /// True after quit was typed or the game asked to quit.
        /// </summary>
        public bool Finished
        {
            get { return quitTyped || Application.QuitRequested; }
        }

        #endregion

        #region Scenes

        /// <summary>
        /// Registers every scene by name, Loader first.
        /// </summary>
        public static void RegisterScenes()
        {
            register("Loader", MenuScenes.BuildLoader);
            register("MenuScene", MenuScenes.BuildMenu);
            register("Map_FreeAll_ICE", MapScenes.BuildFreeAllIce);
            register("Map_FreeAll_Desert", MapScenes.BuildFreeAllDesert);
            register("Map_Dota", MapScenes.BuildDota);
        }

        private static void register(string name, Action build)
        {
            SceneManager.Register(name, () =>
            {
                sceneLoads++;
                build();
            });
        }

        #endregion

        #region Running

        /// <summary>
        /// Starts the game afresh: resets the engine, registers the scenes, loads Loader and runs
        /// frames until the loads it starts are done (the menu is up and has run Start).
        /// </summary>
        public void Start()
        {
            Engine.Reset();
            heldSticks.Clear();
            quitTyped = false;
            RegisterScenes();
            SceneManager.LoadScene("Loader");
            Settle();
        }

        /// <summary>
        /// Runs one frame; the held sticks report their direction first.
        /// </summary>
        public void Step()
        {
            foreach (KeyValuePair<ETCJoystick, Vector2> held in new List<KeyValuePair<ETCJoystick, Vector2>>(heldSticks))
            {
                if (null == held.Key)
                {
                    heldSticks.Remove(held.Key);
                    continue;
                }
                guard(() => held.Key.onMove.Invoke(held.Value));
            }
            Engine.Step();
        }

        /// <summary>
        /// Runs that much game time, frame by frame.
        /// </summary>
        public void Wait(float seconds)
        {
            int frames = (int)Math.Round(seconds / Engine.FrameTime);
            for (int i = 0; i < frames && !Application.QuitRequested; i++)
            {
                Step();
            }
        }

        /// <summary>
        /// Runs one frame, then more while each frame loaded a scene, so that a scene just loaded
        /// has run Start before the next command.
        /// </summary>
        public void Settle()
        {
            for (int i = 0; i < MaxSettleFrames && !Application.QuitRequested; i++)
            {
                int loads = sceneLoads;
                Step();
                if (loads == sceneLoads)
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Ends the run as the phone does when the game is closed, unless the game already quit.
        /// </summary>
        public void End()
        {
            if (!Application.QuitRequested)
            {
                Application.Quit();
            }
        }

        #endregion

        #region Commands

        /// <summary>
        /// Runs one typed command. Returns false once the session is finished.
        /// </summary>
        public bool Execute(string line)
        {
            string[] words = (line ?? "").Trim().Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0 || Finished)
            {
                return !Finished;
            }
            string command = words[0].ToLowerInvariant();
            try
            {
                switch (command)
                {
                    case "wait": doWait(words); break;
                    case "click": doClick(words); break;
                    case "type": doType(line, words); break;
                    case "stick": doStick(words); break;
                    case "key": doKey(words); break;
                    case "show": Show(); break;
                    case "quit": quitTyped = true; break;
                    default: say("unknown command '" + words[0] + "' (wait, click, type, stick, key, show, quit)"); break;
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            return !Finished;
        }

        private void doWait(string[] words)
        {
            float seconds;
            if (words.Length != 2 || !float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out seconds) || seconds < 0f)
            {
                say("usage: wait <seconds>");
                return;
            }
            Wait(seconds);
        }

        private void doClick(string[] words)
        {
            if (words.Length != 2)
            {
                say("usage: click <object>");
                return;
            }
            GameObject go = findActive(words[1], typeof(Button), typeof(ETCButton), typeof(Toggle));
            if (null == go)
            {
                return;
            }
            Button button = go.GetComponent<Button>();
            ETCButton etcButton = go.GetComponent<ETCButton>();
            Toggle toggle = go.GetComponent<Toggle>();
            if (null != button && button.enabled)
            {
                if (!button.interactable)
                {
                    say(go.name + " is not interactable");
                    return;
                }
                button.onClick.Invoke();
            }
            else if (null != etcButton && etcButton.enabled)
            {
                etcButton.onUp.Invoke();
            }
            else if (null != toggle && toggle.enabled)
            {
                toggle.isOn = !toggle.isOn;
            }
            else
            {
                say(go.name + " is disabled");
                return;
            }
            Settle();
        }

        private void doType(string line, string[] words)
        {
            if (words.Length < 2)
            {
                say("usage: type <object> <text>");
                return;
            }
            GameObject go = findActive(words[1], typeof(InputField));
            if (null == go)
            {
                return;
            }
            // The text is the rest of the line after the object's name, inner spaces kept.
            string rest = line.Trim().Substring(words[0].Length).TrimStart();
            rest = rest.Substring(words[1].Length).Trim();
            go.GetComponent<InputField>().text = rest;
        }

        private void doStick(string[] words)
        {
            bool release = words.Length == 3 && words[2].ToLowerInvariant() == "release";
            float x = 0f, y = 0f;
            bool hold = words.Length == 4
                && float.TryParse(words[2], NumberStyles.Float, CultureInfo.InvariantCulture, out x)
                && float.TryParse(words[3], NumberStyles.Float, CultureInfo.InvariantCulture, out y);
            if (!release && !hold)
            {
                say("usage: stick <object> <x> <y> | stick <object> release");
                return;
            }
            GameObject go = findActive(words[1], typeof(ETCJoystick));
            if (null == go)
            {
                return;
            }
            ETCJoystick stick = go.GetComponent<ETCJoystick>();
            if (release)
            {
                if (!heldSticks.Remove(stick))
                {
                    say(go.name + " is not held");
                    return;
                }
                stick.onMoveEnd.Invoke();
                stick.onTouchUp.Invoke();
                return;
            }
            Vector2 dir = new Vector2(Mathf.Clamp(x, -1f, 1f), Mathf.Clamp(y, -1f, 1f));
            if (!heldSticks.ContainsKey(stick))
            {
                heldSticks[stick] = dir;
                stick.onTouchStart.Invoke();
            }
            heldSticks[stick] = dir;
        }

        private void doKey(string[] words)
        {
            KeyCode key;
            if (words.Length != 2 || !parseKey(words[1], out key))
            {
                say("usage: key <KeyCode> (e.g. key Escape, key 1, key F2)");
                return;
            }
            Input.PressKey(key);
            Settle();
            // One more frame, so what the key set going on the next physics step (a cheat weapon) is in hand.
            if (!Application.QuitRequested)
            {
                Step();
            }
        }

        private static bool parseKey(string word, out KeyCode key)
        {
            if (word.Length == 1 && char.IsDigit(word[0]))
            {
                key = KeyCode.Alpha0 + (word[0] - '0');
                return true;
            }
            int number;
            if (int.TryParse(word, out number))
            {
                key = KeyCode.None;
                return false;
            }
            return Enum.TryParse(word, true, out key) && key != KeyCode.None;
        }

        #endregion

        #region Show

        /// <summary>
        /// Prints the screen: the active texts, fields, buttons, toggles and sticks by object name,
        /// then each live character, then each live tower.
        /// </summary>
        public void Show()
        {
            Console.WriteLine("[show] scene " + SceneManager.GetActiveScene().name + ", time " + Time.time.ToString("0.00", CultureInfo.InvariantCulture) + " s");
            List<ACharacter> characters = new List<ACharacter>();
            List<AITower> towers = new List<AITower>();
            foreach (GameObject go in Engine.LiveObjects())
            {
                foreach (Component c in go.GetComponents<Component>())
                {
                    string shown = describeControl(c);
                    if (null != shown)
                    {
                        Console.WriteLine("  " + shown);
                    }
                    ACharacter pawn = c as ACharacter;
                    if (null != pawn && pawn.enabled)
                    {
                        characters.Add(pawn);
                    }
                    AITower tower = c as AITower;
                    if (null != tower && tower.enabled && null != tower.ControllTarget)
                    {
                        towers.Add(tower);
                    }
                }
            }
            foreach (ACharacter pawn in characters)
            {
                Console.WriteLine("  " + describeCharacter(pawn));
            }
            foreach (AITower tower in towers)
            {
                Console.WriteLine("  " + describeTower(tower));
            }
        }

        private static string describeTower(AITower tower)
        {
            ATargetable body = tower.ControllTarget;
            Vector3 pos = tower.transform.position;
            StringBuilder sb = new StringBuilder("tower ");
            sb.Append(tower.name).Append(", team ").Append(tower.AiTeam);
            appendPlace(sb, pos, body);
            if (body.IsInvincible)
            {
                sb.Append(" (invincible)");
            }
            if (!body.IsAlive)
            {
                sb.Append(" (dead)");
            }
            return sb.ToString();
        }

        /// <summary>
        /// Where a body stands on the ground (x, z) and its health.
        /// </summary>
        private static void appendPlace(StringBuilder sb, Vector3 pos, ATargetable body)
        {
            sb.Append(", at (").Append(pos.x.ToString("0.0", CultureInfo.InvariantCulture)).Append(", ");
            sb.Append(pos.z.ToString("0.0", CultureInfo.InvariantCulture)).Append(")");
            sb.Append(", health ").Append(body.Health).Append("/").Append(body.MaxHealth);
        }

        private static string describeControl(Component c)
        {
            Behaviour b = c as Behaviour;
            if (null == b || !b.enabled)
            {
                return null;
            }
            if (c is Text)
            {
                return "text " + c.name + ": " + ((Text)c).text;
            }
            if (c is InputField)
            {
                return "field " + c.name + ": " + ((InputField)c).text;
            }
            if (c is Button)
            {
                return "button " + typedName(c.gameObject) + (((Button)c).interactable ? "" : " (not interactable)");
            }
            if (c is ETCButton)
            {
                return "button " + c.name;
            }
            if (c is Toggle)
            {
                return "toggle " + c.name + ": " + (((Toggle)c).isOn ? "on" : "off");
            }
            if (c is ETCJoystick)
            {
                return "stick " + c.name;
            }
            return null;
        }

        private static string describeCharacter(ACharacter pawn)
        {
            AController ctl = pawn.Controller;
            string name = null != ctl && !string.IsNullOrEmpty(ctl.AiName) ? ctl.AiName : pawn.name;
            StringBuilder sb = new StringBuilder("character ");
            sb.Append(name);
            sb.Append(", team ").Append(null != ctl ? ctl.AiTeam.ToString() : "-");
            Vector3 pos = pawn.transform.position;
            appendPlace(sb, pos, pawn);
            if (!pawn.IsAlive)
            {
                sb.Append(" (dead)");
            }
            Weapon weapon = pawn.CurrWeapon;
            if (null == weapon)
            {
                sb.Append(", no weapon");
                return sb.ToString();
            }
            sb.Append(", weapon ").Append(string.IsNullOrEmpty(weapon.WeaponClass) ? weapon.name : weapon.WeaponClass);
            WeaponAmmunitionComponent ammo = weapon.AmmunitionComponent;
            if (null != ammo)
            {
                sb.Append(", ammo ").Append(ammo.TotalMagRemainingAmmoForHUD).Append("/");
                sb.Append(ammo.HasInfiniteSpareAmmo ? "inf" : ammo.AmmoSpareCount.ToString());
            }
            if (weapon.IsReloading)
            {
                sb.Append(" (reloading)");
            }
            return sb.ToString();
        }

        #endregion

        #region Helpers

        /// <summary>
        /// The first active scene object of that name carrying one of the kinds; prints a clear
        /// line and answers null if there is none.
        /// </summary>
        private static GameObject findActive(string name, params Type[] kinds)
        {
            bool named = false;
            foreach (GameObject go in Engine.LiveObjects())
            {
                if (typedName(go) != name)
                {
                    continue;
                }
                named = true;
                foreach (Type kind in kinds)
                {
                    if (null != go.GetComponent(kind))
                    {
                        return go;
                    }
                }
            }
            List<string> kindNames = new List<string>();
            foreach (Type kind in kinds)
            {
                kindNames.Add(kind.Name);
            }
            say(named ? name + " has no " + string.Join(" or ", kindNames)
                : "no active object named " + name + " (type show to see the screen)");
            return null;
        }

        /// <summary>
        /// The name a command types for an object: the one the README gives, even where the game
        /// renames the object (an upgrade slot once locked).
        /// </summary>
        private static string typedName(GameObject go)
        {
            TypedName typed = go.GetComponent<TypedName>();
            return null != typed ? typed.Name : go.name;
        }

        private static void guard(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        private static void say(string text)
        {
            Console.WriteLine("[host] " + text);
        }

        #endregion
    }

    /// <summary>The name the README gives an object that the game may rename.</summary>
    public class TypedName : MonoBehaviour
    {
        public string Name;
    }
}
