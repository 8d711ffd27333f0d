/*
 * Turns text commands, one per line, into engine actions. Execute splits a line into words and
 * dispatches on the first one. Call reaches public component methods by reflection, and ShowScreen
 * and ShowObject print what is visible or what one object holds. All output goes to the writer
 * given at construction. RunLines reports each failing line and carries on, until the quit command
 * sets Quit.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Runs the start's commands, one a line, against the scene that Scene.Build made.
/// </summary>
public class Runner {
    private readonly TextWriter output;
    /// <summary>
    /// Set only by the quit command; Program reads it to decide whether to send quit itself.
    /// </summary>
    public bool Quit { get; private set; }

    public Runner(TextWriter output) {
        this.output = output;
    }

    public void RunLines(IEnumerable<string> lines) {
        int number = 0;
        foreach (string line in lines) {
            // Counted before the Quit check and for blank and comment lines too, so the number
            // printed with an error is the line's position in the input.
            number++;
            if (this.Quit) {
                break;
            }
            try {
                this.Execute(line);
            } catch (Exception e) {
                // Call invokes methods by reflection, which wraps whatever they throw; unwrapping
                // prints the method's own exception, e.g. NullReferenceException.
                if (e is TargetInvocationException && e.InnerException != null) {
                    e = e.InnerException;
                }
                this.output.WriteLine("line " + number + ": " + line.Trim() + ": " + e.GetType().Name + ": " + e.Message);
            }
        }
    }

    public void Execute(string line) {
        string[] words = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0 || words[0].StartsWith("#")) {
            return;
        }
        switch (words[0]) {
            case "wait":
                EngineHost.Run(ParseFloat(words[1]));
                break;
            case "touch":
                EngineHost.Tap(new Vector2(ParseFloat(words[1]), ParseFloat(words[2])));
                // Three frame times are run after the tap, so its effects are in place before the
                // next line.
                EngineHost.Run(3 * EngineHost.FrameTime);
                break;
            case "call":
                this.Call(FindActive(words[1]), words[2], words.Skip(3).ToArray());
                break;
            case "move":
                GameObject moved = FindActive(words[1]);
                moved.transform.position = new Vector3(ParseFloat(words[2]), ParseFloat(words[3]), moved.transform.position.z);
                break;
            case "pause":
                EngineHost.SendToAll("OnApplicationPause", true);
                break;
            case "resume":
                EngineHost.SendToAll("OnApplicationPause", false);
                break;
            case "show":
                if (words.Length > 1) {
                    // Uses Find rather than FindActive, so show also reports inactive objects.
                    this.ShowObject(EngineHost.Find(words[1]) ?? throw new ArgumentException("no object " + words[1]));
                } else {
                    this.ShowScreen();
                }
                break;
            case "quit":
                // Quit is set only after OnApplicationQuit has gone out without throwing.
                EngineHost.SendToAll("OnApplicationQuit");
                this.Quit = true;
                break;
            default:
                throw new ArgumentException("unknown command " + words[0]);
        }
    }

    private static float ParseFloat(string text) {
        // With the invariant culture, "1.5" parses as 1.5 on any machine.
        return float.Parse(text, CultureInfo.InvariantCulture);
    }

    private static GameObject FindActive(string name) {
        GameObject go = EngineHost.Find(name);
        if (go == null || !go.activeInHierarchy) {
            throw new ArgumentException("no active object " + name);
        }
        return go;
    }

    private void Call(GameObject go, string method, string[] args) {
        // Names starting with OnBuy, and FinishBuy itself, are refused on every object before any
        // lookup.
        if (method.StartsWith("OnBuy") || method == "FinishBuy") {
            throw new ArgumentException(method + " delivers a purchase: paid goods come only from the store");
        }
        // Components are tried in GetComponents order, and only the first overload whose parameter
        // count fits is taken; types are not checked, so a failed conversion throws instead of
        // trying another method. Example: Foo(int a, int b = 2) with one argument has one required
        // parameter (at most 1) and two parameters (at least 1), so it matches, and b gets 2.
        foreach (Component component in go.GetComponents<Component>()) {
            MethodInfo info = component.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
                .FirstOrDefault(m => m.Name == method && m.GetParameters().Count(p => !Omittable(p)) <= args.Length && m.GetParameters().Length >= args.Length);
            if (info == null) {
                continue;
            }
            ParameterInfo[] parameters = info.GetParameters();
            object[] values = new object[parameters.Length];
            for (int i = 0; i < parameters.Length; i++) {
                // Past the given arguments, an optional parameter takes its default and an
                // event-data parameter gets null.
                values[i] = i < args.Length ? Convert(args[i], parameters[i].ParameterType) : parameters[i].IsOptional ? parameters[i].DefaultValue : null;
            }
            object result = info.Invoke(component, values);
            // A returned IEnumerator runs as a coroutine on its MonoBehaviour; any other non-void
            // result prints as "method -> value".
            if (result is System.Collections.IEnumerator routine && component is MonoBehaviour behaviour) {
                behaviour.StartCoroutine(routine);
            } else if (info.ReturnType != typeof(void)) {
                this.output.WriteLine(method + " -> " + result);
            }
            return;
        }
        throw new ArgumentException("no public method " + method + " with " + args.Length + " arguments on " + go.name);
    }

    // A press (a button's OnPointerClick) may leave out its event data, which the engine would hand in.
    private static bool Omittable(ParameterInfo parameter) {
        return parameter.IsOptional || typeof(BaseEventData).IsAssignableFrom(parameter.ParameterType);
    }

    private static object Convert(string text, Type type) {
        // Tried in order: Guid, then enum by name ignoring case ("food" matches FOOD), then float,
        // then ChangeType for int, bool, string and other convertible types. Anything else throws,
        // and RunLines reports it.
        if (type == typeof(Guid)) {
            return Guid.Parse(text);
        }
        if (type.IsEnum) {
            return Enum.Parse(type, text, true);
        }
        if (type == typeof(float)) {
            return ParseFloat(text);
        }
        return System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
    }

    public void ShowScreen() {
        // A Text counts only when enabled, and a TextMesh whenever its object is active.
        foreach (GameObject go in EngineHost.AllObjects.Where(g => g.activeInHierarchy)) {
            foreach (Text text in go.GetComponents<Text>().Where(t => t.enabled)) {
                this.output.WriteLine(PathOf(go.transform) + ": " + text.text);
            }
            foreach (TextMesh mesh in go.GetComponents<TextMesh>()) {
                this.output.WriteLine(PathOf(go.transform) + ": " + mesh.text);
            }
        }
    }

    private void ShowObject(GameObject go) {
        this.output.WriteLine(PathOf(go.transform) + " active " + go.activeInHierarchy + " at " + Format(go.transform.position));
        foreach (Component component in go.GetComponents<Component>().Where(c => !(c is Transform))) {
            this.output.WriteLine("  " + component.GetType().Name + (component is Behaviour b && !b.enabled ? " (disabled)" : ""));
            Type type = component.GetType();
            foreach (FieldInfo field in type.GetFields(BindingFlags.Public | BindingFlags.Instance)) {
                this.output.WriteLine("    " + field.Name + " = " + Format(field.GetValue(component)));
            }
            // Members declared on Component, Object, Behaviour and MonoBehaviour are skipped,
            // which leaves the component's own state.
            foreach (PropertyInfo property in type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                         .Where(p => p.CanRead && p.GetIndexParameters().Length == 0 && p.DeclaringType != typeof(Component)
                                     && p.DeclaringType != typeof(UnityEngine.Object) && p.DeclaringType != typeof(Behaviour) && p.DeclaringType != typeof(MonoBehaviour))) {
                object value;
                try {
                    value = property.GetValue(component);
                } catch (TargetInvocationException e) {
                    // A throwing getter shows its exception's type name; since that is a string,
                    // it prints in quotes.
                    value = e.InnerException?.GetType().Name;
                }
                this.output.WriteLine("    " + property.Name + " = " + Format(value));
            }
        }
    }

    private static string Format(object value) {
        // Order matters: string comes before IEnumerable, so text is quoted rather than listed as
        // characters.
        switch (value) {
            case null:
                return "null";
            case string text:
                return "\"" + text + "\"";
            case Vector3 v:
                // At most two decimals: (1.5, 2, 3.456) prints as (1.5, 2, 3.46).
                return string.Format(CultureInfo.InvariantCulture, "({0:0.##}, {1:0.##}, {2:0.##})", v.x, v.y, v.z);
            case Vector2 v:
                return string.Format(CultureInfo.InvariantCulture, "({0:0.##}, {1:0.##})", v.x, v.y);
            case UnityEngine.Object o:
                return o == null ? "null" : o.name;
            case System.Collections.IEnumerable items:
                // Items format recursively and stop at twelve: a 15-item list shows twelve, then
                // ", ...".
                return "[" + string.Join(", ", items.Cast<object>().Take(12).Select(Format)) + (items.Cast<object>().Count() > 12 ? ", ..." : "") + "]";
            case IFormattable f:
                return f.ToString(null, CultureInfo.InvariantCulture);
        }
        // A value from the game's own assembly prints its public fields, recursively, in braces.
        if (value.GetType().Assembly == typeof(MoneyController).Assembly && !value.GetType().IsEnum) {
            return "{" + string.Join(", ", value.GetType().GetFields().Select(f => f.Name + " = " + Format(f.GetValue(value)))) + "}";
        }
        return value.ToString();
    }

    public static string PathOf(Transform transform) {
        // Recursion reaches the root first, so a Gold under TopPanel under Canvas gives
        // Canvas/TopPanel/Gold.
        return transform.parent == null ? transform.name : PathOf(transform.parent) + "/" + transform.name;
    }
}
