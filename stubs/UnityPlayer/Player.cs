// Stand-in for the Unity player and editor: the mouse, keyboard and inspector as typed commands
// (click, press, drag, hover, leave, type, button, screen), run on the engine's main thread.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using EditorAttributes;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace UnityPlayer
{
    public static class Player
    {
        /// <summary>Starts the frame loop, registers the scenes and loads the launcher scene.</summary>
        public static void Start(Uri server)
        {
            Engine.Start();
            Engine.Run(() =>
            {
                Scenes.Register(server);
                SceneManager.LoadScene(Scenes.Launcher);
            });
        }

        public static IEnumerable<string> Execute(string line)
        {
            var words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) return Array.Empty<string>();
            var rest = words.Length > 1 ? words[1] : "";
            switch (words[0])
            {
                case "click": return Run(() => Click(Find(rest)));
                case "press": return Press(rest);
                case "drag": return Drag(rest);
                // Hover and leave reach only the nearest enabled handler found from the named
                // object up its parents, unlike Unity's event system, which sends pointer enter
                // and exit to every object between the new target and the common ancestor of the
                // old and new targets.
                case "hover": return Run(() => Send<IPointerEnterHandler>(Find(rest), h => h.OnPointerEnter(new PointerEventData())));
                case "leave": return Run(() => Send<IPointerExitHandler>(Find(rest), h => h.OnPointerExit(new PointerEventData())));
                case "type": return Run(() => TypeText(rest));
                case "button": return Run(() => InspectorButton(rest));
                case "screen": return Engine.Run(Screen);
                default: return new[] { $"unknown command: {words[0]} (click, press, drag, hover, leave, type, button, screen, quit)" };
            }
        }

        private static IEnumerable<string> Run(Func<string> action)
        {
            try { return new[] { Engine.Run(action) }; }
            catch (AggregateException e) { return new[] { e.InnerException?.Message ?? e.Message }; }
        }

        private static GameObject Find(string name) =>
            GameObject.Find(name) ?? throw new ArgumentException($"no active object named {name}");

        /// <summary>Sends an event to the first object, from the target up its parents, that handles it.</summary>
        private static string Send<T>(GameObject target, Action<T> send)
        {
            for (var t = target.transform; t != null; t = t.parent)
            {
                var handlers = t.gameObject.GetComponents<T>().Where(h => h is Behaviour b && b.enabled).ToList();
                if (handlers.Count == 0) continue;
                foreach (var h in handlers) send(h);
                return $"{typeof(T).Name.Substring(1).Replace("Handler", "")} -> {t.name}";
            }
            return $"{typeof(T).Name.Substring(1).Replace("Handler", "")}: nothing handles it on {target.name}";
        }

        private static bool Interactable(GameObject go)
        {
            for (var t = go.transform; t != null; t = t.parent)
                if (t.GetComponent<CanvasGroup>() is CanvasGroup g && g != null && !g.interactable) return false;
            return true;
        }

        private static string Click(GameObject go)
        {
            var data = new PointerEventData();
            var lines = new List<string>
            {
                Send<IPointerDownHandler>(go, h => h.OnPointerDown(data)),
                Send<IPointerUpHandler>(go, h => h.OnPointerUp(data)),
                Send<IPointerClickHandler>(go, h => h.OnPointerClick(data)),
            };
            var button = go.GetComponent<Button>();
            if (button != null)
            {
                if (button.interactable && button.enabled && Interactable(go))
                {
                    button.onClick.Invoke();
                    lines.Add($"Button {go.name} clicked");
                }
                else lines.Add($"Button {go.name} is not interactable");
            }
            return string.Join("; ", lines.Where(l => !l.Contains("nothing handles")).DefaultIfEmpty($"nothing to click on {go.name}"));
        }

        private static IEnumerable<string> Press(string args)
        {
            int at = args.LastIndexOf(' ');
            if (at < 0) return new[] { "usage: press NAME SECONDS" };
            var name = args.Substring(0, at);
            var seconds = float.Parse(args.Substring(at + 1), CultureInfo.InvariantCulture);
            var data = new PointerEventData();
            var down = Run(() => Send<IPointerDownHandler>(Find(name), h => h.OnPointerDown(data))).ToList();
            Thread.Sleep(TimeSpan.FromSeconds(seconds));
            return down.Concat(Run(() =>
                Send<IPointerUpHandler>(Find(name), h => h.OnPointerUp(data)) + "; " +
                Send<IPointerClickHandler>(Find(name), h => h.OnPointerClick(data))));
        }

        private static IEnumerable<string> Drag(string args)
        {
            var names = args.Split(' ', 2);
            if (names.Length < 2) return new[] { "usage: drag NAME ONTO" };
            return Run(() =>
            {
                var card = Find(names[0]);
                var onto = Find(names[1]);
                var data = new PointerEventData { pointerDrag = card };
                var lines = new List<string> { Send<IBeginDragHandler>(card, h => h.OnBeginDrag(data)) };
                // the pointer moves over ONTO; it is hit only where it takes raycasts (as Unity's GraphicRaycaster)
                Input.mousePosition = onto.transform.position;
                data.position = onto.transform.position;
                var graphic = onto.GetComponent<Graphic>();
                data.pointerCurrentRaycast = new RaycastResult { gameObject = graphic == null || graphic.raycastTarget ? onto : null };
                lines.Add(Send<IDragHandler>(card, h => h.OnDrag(data)));
                if (data.pointerCurrentRaycast.gameObject != null)
                    lines.Add(Send<IDropHandler>(onto, h => h.OnDrop(data)));
                lines.Add(Send<IEndDragHandler>(card, h => h.OnEndDrag(data)));
                lines.Add(data.pointerCurrentRaycast.gameObject != null ? $"dropped on {onto.name}" : $"{onto.name} takes no raycast: dropped on nothing");
                return string.Join("; ", lines.Where(l => !l.Contains("nothing handles")));
            });
        }

        private static string TypeText(string args)
        {
            var words = args.Split(' ', 2);
            var field = Find(words[0]).GetComponent<TMP_InputField>() ?? throw new ArgumentException($"{words[0]} has no input field");
            field.text = words.Length > 1 ? words[1] : "";
            return $"{words[0]} = {field.text}";
        }

        private static string InspectorButton(string args)
        {
            var words = args.Split(' ');
            if (words.Length < 2) return "usage: button NAME METHOD";
            var method = words[words.Length - 1];
            var go = Find(string.Join(" ", words.Take(words.Length - 1)));
            foreach (var component in go.GetComponents<MonoBehaviour>())
            {
                for (var type = component.GetType(); type != null && type != typeof(MonoBehaviour); type = type.BaseType)
                {
                    var all = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                    bool hasButton = type.GetFields(all).Any(f => f.GetCustomAttribute<ButtonFieldAttribute>()?.FunctionName == method);
                    if (!hasButton) continue;
                    var target = component.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                    target.Invoke(component, null);
                    return $"{component.GetType().Name}.{method} called on {go.name}";
                }
            }
            return $"no inspector button {method} on {go.name}";
        }

        /// <summary>The screen's stand-in: every visible text of the active objects.</summary>
        private static string[] Screen()
        {
            return UnityEngine.Object.FindObjectsOfType<TMP_Text>()
                .Where(t => t.gameObject.activeInHierarchy && t.enabled && !string.IsNullOrEmpty(t.text) && t.color.a > 0 && Visible(t.transform))
                .Select(t => $"[{Label(t.transform)}] {t.text.Replace("\n", " / ")}")
                .Concat(UnityEngine.Object.FindObjectsOfType<Hand>().Select(h => $"[{h.name}] " + (h.isPlayer
                    ? string.Join(", ", h.transform.Cast<Transform>().Where(c => c.childCount > 0).Select(c => c.GetChild(0).name))
                    : $"{h.transform.Cast<Transform>().Count(c => c.childCount > 0)} cards")))
                .Concat(UnityEngine.Object.FindObjectsOfType<CardHolder>().Where(h => h.transform.childCount > 0).Select(h =>
                    $"[{h.name}] " + string.Join(", ", h.transform.Cast<Transform>().Select(c => c.GetChild(0).name))))
                .DefaultIfEmpty("(nothing on screen)").ToArray();
        }

        private static bool Visible(Transform t)
        {
            for (; t != null; t = t.parent)
            {
                if (t.GetComponent<CanvasGroup>() is CanvasGroup g && g != null && g.alpha <= 0) return false;
                if (t.GetComponent<CardSprite>() != null && !t.GetComponent<Image>().enabled) return false; // face down
            }
            return true;
        }

        /// <summary>A card's texts are named after the card they show.</summary>
        private static string Label(Transform text)
        {
            for (var t = text; t != null; t = t.parent)
                if (t.GetComponent<CardVisual>() is CardVisual visual && visual != null && visual.Slot() != null)
                    return visual.Slot().name + "." + text.name;
            return text.name;
        }
    }
}
