// Stands in for the Unity player's input and screen (Unity is not on these machines). Input comes as
// lines: `click NAME [N]` runs the onClick of the active, interactable Button of that name (the N-th
// on the screen, the first by default); `type NAME TEXT` sets that InputField's text. The screen is
// text: a line for each active object, indented under its parent, with what it shows.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class Player
    {
        // How each scene is built, by its name.
        public static Dictionary<string, Action> scenes = new Dictionary<string, Action>();

        public static bool quit
        {
            get { return Application.quitting; }
        }

        // Reads input until its end or Application.Quit, printing the screen after each line.
        public static void Run(string firstScene, string[] args)
        {
            Console.Write(Start(firstScene, args));
            string line;
            while (!quit && (line = Console.ReadLine()) != null)
                Console.Write(Input(line));
        }

        // The player's options -screen-width and -screen-height set Screen; then the first scene loads
        // on a fresh start.
        public static string Start(string firstScene, string[] args)
        {
            for (int i = 0; i + 1 < args.Length; i++)
            {
                if (args[i] == "-screen-width")
                    Screen.width = int.Parse(args[i + 1]);
                else if (args[i] == "-screen-height")
                    Screen.height = int.Parse(args[i + 1]);
            }
            Application.quitting = false;
            SceneManager.Load(firstScene, true);
            return Frames();
        }

        // Runs one line of input and the frames after it; returns the screens printed.
        public static string Input(string line)
        {
            string said = "";
            Action input = null;
            string[] words = line.Trim().Split(' ', 3);
            if (words[0] == "click" && words.Length > 1)
            {
                int n = words.Length > 2 && int.TryParse(words[2], out int given) ? given : 1;
                Button button = Active<Button>(words[1]).Skip(n - 1).FirstOrDefault();
                if (button == null)
                    said = "No active button " + words[1] + "\n";
                else if (!button.interactable)
                    said = words[1] + " is not interactable\n";
                else
                    input = button.onClick.Invoke;
            }
            else if (words[0] == "type" && words.Length > 1)
            {
                InputField field = Active<InputField>(words[1]).FirstOrDefault();
                if (field == null)
                    said = "No active input field " + words[1] + "\n";
                else
                    input = () => field.text = words.Length > 2 ? words[2] : "";
            }
            else
            {
                said = "Type `click NAME [N]` or `type NAME TEXT`\n";
            }
            return said + Frames(input);
        }

        // One frame, with the input handled in it as the event system does in Update, and the screen;
        // while a request is under way, frames run until the scripts have handled its answer, and the
        // screen is printed again.
        static string Frames(Action input = null)
        {
            int answers = SceneManager.answersHandled;
            SceneManager.Frame(input == null ? null : () => Safely(input));
            string screens = Show();
            if (!SceneManager.Busy && answers == SceneManager.answersHandled)
                return screens;
            do
            {
                while (SceneManager.Busy && !quit)
                {
                    Thread.Sleep(5);
                    SceneManager.Frame();
                }
                SceneManager.Frame();
            } while (SceneManager.Busy && !quit);
            return screens + Show();
        }

        static IEnumerable<T> Active<T>(string name) where T : Component
        {
            return SceneManager.All().Where(o => o.name == name && o.activeInHierarchy).Select(o => o.GetComponent<T>()).Where(c => c != null);
        }

        static void Safely(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Debug.LogError(e.ToString());
            }
        }

        static string Show()
        {
            StringBuilder screen = new StringBuilder("==== " + SceneManager.GetActiveScene().name + "\n");
            foreach (GameObject root in SceneManager.roots)
                Show(root, 0, screen);
            return screen.ToString();
        }

        static void Show(GameObject o, int depth, StringBuilder screen)
        {
            if (!o.activeSelf)
                return;
            screen.Append(' ', depth * 2).Append(o.name);
            foreach (Component c in o.components)
                screen.Append(Describe(c));
            screen.Append('\n');
            foreach (Transform child in o.transform.children)
                Show(child.gameObject, depth + 1, screen);
        }

        static string Describe(Component c)
        {
            switch (c)
            {
                case Text text:
                    return " \"" + text.text + "\"" + Tint(text.color);
                case Image image:
                    return " [" + (image.sprite == null ? "" : image.sprite.name) + "]" + Tint(image.color);
                case InputField field:
                    return " <" + field.text + ">";
                case Button button:
                    return button.interactable ? " (enabled)" : " (disabled)";
                case AudioSource source:
                    return " {" + (source.clip == null ? "" : source.clip.name) + (source.isPlaying ? " playing" : " stopped") + (source.mute ? " muted" : "") + "}";
                case Camera camera:
                    return camera == Camera.main ? " viewport " + camera.rect : "";
            }
            return "";
        }

        static string Tint(Color color)
        {
            return color.Equals(Color.white) ? "" : " " + color;
        }
    }
}
