// The start: plays the Unity host's part. It loads the first scene, runs frames and reads the
// player's commands (wait / call / set / show) from standard input, one per line.
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
    /// <summary>
    /// Seconds added per step. Each call, set, click and press steps one such frame afterwards, so
    /// its effects are in place before the next command.
    /// </summary>
    const float Frame = 1f / 30f;

    public static void Main(string[] args)
    {
        // The scene name is the first argument, or Main. Unity finishes a LoadScene on the next
        // frame, so one frame is stepped before any command runs.
        SceneManager.LoadScene(args.Length > 0 ? args[0] : "Main");
        EngineLoop.Step(Frame);
        string line;
        // Reads until standard input ends. Each line's output or error is written before the next
        // line is read.
        while ((line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#")) continue;
            // The command is echoed with a > prefix, so the output reads as a transcript of each
            // input and its result.
            Console.WriteLine("> " + line);
            try
            {
                Console.Write(Execute(line));
            }
            catch (Exception e)
            {
                // Methods run through reflection wrap their exceptions in
                // TargetInvocationException. The inner one is printed so the message names the
                // real failure. A failed command never stops the loop.
                e = e is TargetInvocationException && e.InnerException != null ? e.InnerException : e;
                Console.WriteLine("error: " + e.GetType().Name + ": " + e.Message);
            }
        }
    }

    /// <summary>Runs one command and returns what it prints.</summary>
    public static string Execute(string line)
    {
        // Runs of spaces are dropped, so words[0] is the command and the rest are its arguments.
        // Set joins its arguments back with single spaces: set A.b.text hi   there stores hi
        // there.
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        switch (words[0])
        {
            case "wait":
                EngineLoop.Run(float.Parse(words[1], CultureInfo.InvariantCulture));
                return "";
            case "call":
                var result = Call(words[1], words.Skip(2).ToArray());
                EngineLoop.Step(Frame);
                // Void methods and null results print nothing. Unity objects print their name, and
                // other values go through Describe, so a list prints comma-joined.
                return result == null ? "" : (result is UnityEngine.Object o ? o.name : Describe(result)) + "\n";
            case "set":
                Set(words[1], string.Join(" ", words.Skip(2)));
                EngineLoop.Step(Frame);
                return "";
            case "show":
                // Show only reads the scene, so no frame is stepped.
                return Show(words.Length > 1 ? words[1] : null);
            case "click":
                // A mouse click: the pointer moves to the screen point, then the world click fires.
                InputHandler.torvonoActions.TorvonoActionMap.Point.SetValue(new Vector2(float.Parse(words[1], CultureInfo.InvariantCulture), float.Parse(words[2], CultureInfo.InvariantCulture)));
                // For example, click 120 80 sets Point to (120, 80) before WorldClick fires.
                InputHandler.torvonoActions.TorvonoActionMap.WorldClick.Trigger();
                EngineLoop.Step(Frame);
                return "";
            case "press":
                ((InputAction)Read(InputHandler.torvonoActions.TorvonoActionMap, words[1])).Trigger();
                EngineLoop.Step(Frame);
                return "";
            default:
                // Any other first word throws, and Main prints that as an error line.
                throw new ArgumentException("unknown command " + words[0]);
        }
    }

    /// <summary>
    /// Searches every loaded assembly. An assembly whose types fail to load still gives the ones
    /// that did load. The first public type whose full or short name matches wins, so a short name
    /// shared by two types takes whichever comes first.
    /// </summary>
    static Type FindType(string name)
    {
        var type = AppDomain.CurrentDomain.GetAssemblies()
            .SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); } })
            .FirstOrDefault(t => t.IsVisible && (t.FullName == name || t.Name == name));
        return type ?? throw new ArgumentException("no type " + name);
    }

    // "Type" is the first active component of that type, "Type[2]" the third, in the order show prints them.
    static UnityEngine.Object FindActive(string name)
    {
        int open = name.IndexOf('[');
        // For Type[2], open is 4, and the substring from 5 of length 7-4-2 is 2. Without brackets
        // the index is 0.
        int index = open < 0 ? 0 : int.Parse(name.Substring(open + 1, name.Length - open - 2));
        var type = FindType(open < 0 ? name : name.Substring(0, open));
        // Only active objects are returned, and an index past the end throws.
        var found = UnityEngine.Object.FindObjectsOfType(type);
        return index < found.Length ? found[index] : throw new ArgumentException("no active " + name);
    }

    /// <summary>
    /// Runs a method named as Type.Method, Type.member.Method or Type[i].Method, with an optional
    /// generic argument written as Method&lt;T&gt;. Arguments arrive as text and are converted to
    /// the parameter types.
    /// </summary>
    static object Call(string target, string[] args)
    {
        string typeArgument = null;
        int open = target.IndexOf('<');
        if (open >= 0)
        {
            // For Run<Int32>, open is 3, so the text between the brackets is Int32 and the name is
            // cut back to Run.
            typeArgument = target.Substring(open + 1, target.Length - open - 2);
            target = target.Substring(0, open);
        }
        // The last dot splits the owner path from the method name: A.b.Run gives owner A.b and
        // name Run.
        int dot = target.LastIndexOf('.');
        var owner = target.Substring(0, dot);
        string name = target.Substring(dot + 1);
        // Type.member...Method: the method of the object at that path.
        var parts = owner.Split('.');
        // A path of two or more parts yields the instance itself, and its runtime type is
        // searched. A single part names a type, and any [i] index is stripped for the lookup.
        object instance = parts.Length > 1 ? Resolve(parts, parts.Length) : null;
        var type = instance?.GetType() ?? FindType(owner.Split('[')[0]);
        var flags = BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static | BindingFlags.FlattenHierarchy;
        // Takes the first public method with that name whose required parameters fit within the
        // argument count and whose full parameter count reaches it. Generic definitions are taken
        // only when a type argument is given. For Run(int a, int b = 3), one argument matches and
        // b gets 3.
        var method = type.GetMethods(flags).FirstOrDefault(m => m.Name == name
            && m.IsGenericMethodDefinition == (typeArgument != null)
            && m.GetParameters().Count(p => !p.IsOptional) <= args.Length && m.GetParameters().Length >= args.Length)
            ?? throw new ArgumentException("no method " + target);
        if (typeArgument != null) method = method.MakeGenericMethod(FindType(typeArgument));
        var parameters = method.GetParameters();
        var values = parameters.Select((p, i) => i < args.Length ? Convert(args[i], p.ParameterType) : p.DefaultValue).ToArray();
        // Static methods get no target. An instance method on a bare type name runs on the
        // component FindActive finds, so Type[1].Run uses the second one.
        return method.Invoke(method.IsStatic ? null : instance ?? FindActive(owner), values);
    }

    static object Convert(string text, Type type)
    {
        if (type == typeof(string)) return text;
        // A string parameter has already taken the text null literally; other reference types get
        // null.
        if (text == "null" && !type.IsValueType) return null;
        // Enum names match case-insensitively.
        if (type.IsEnum) return Enum.Parse(type, text, true);
        if (type == typeof(bool)) return bool.Parse(text);
        // Numbers parse with the invariant culture, so decimals use a dot whatever the machine's
        // locale.
        return System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
    }

    // A path Type.member.member...: the first member is static, else read on the active component of that type.
    static void Set(string path, string value)
    {
        var parts = path.Split('.');
        // The owner is the object reached by every part but the last, and the last part names the
        // member to write.
        object owner = Resolve(parts, parts.Length - 1);
        var last = parts[parts.Length - 1];
        // Fields are tried first, private ones included; otherwise a public property is written.
        var field = owner.GetType().GetField(last, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
        if (field != null) field.SetValue(owner, Convert(value, field.FieldType));
        else
        {
            var property = owner.GetType().GetProperty(last) ?? throw new ArgumentException("no member " + last);
            property.SetValue(owner, Convert(value, property.PropertyType));
        }
        // Typing ends an edit: the input field reports it as the player's Enter would.
        if (owner is TMP_InputField input) input.onEndEdit.Invoke(input.text);
    }

    // The object at the first count parts of a path.
    static object Resolve(string[] parts, int count)
    {
        // A single part is the active component itself.
        if (count < 2) return FindActive(parts[0]);
        var type = FindType(parts[0].Split('[')[0]);
        var statics = BindingFlags.Public | BindingFlags.Static;
        // The order is a public static property, then a public static field, then an instance
        // member read on the active component. A static member holding null also falls through to
        // the instance read.
        object owner = type.GetProperty(parts[1], statics)?.GetValue(null) ?? type.GetField(parts[1], statics)?.GetValue(null)
            ?? Read(FindActive(parts[0]), parts[1]);
        // Parts after the second are read one by one on the previous result, up to count.
        for (int i = 2; i < count; i++) owner = Read(owner, parts[i]);
        return owner;
    }

    static object Read(object owner, string name)
    {
        var type = owner.GetType();
        // Same lookup order as Set: any instance field first, then a public property.
        var field = type.GetField(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
        if (field != null) return field.GetValue(owner);
        var property = type.GetProperty(name) ?? throw new ArgumentException("no member " + name);
        return property.GetValue(owner);
    }

    static string Show(string typeName)
    {
        var text = new StringBuilder();
        if (typeName != null)
        {
            Print(((Component)FindActive(typeName)).transform, 0, text);
            return text.ToString();
        }
        // Without a type name, each root transform's tree is printed; objects that are not active
        // are not found.
        foreach (var root in UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.parent == null))
            Print(root, 0, text);
        return text.ToString();
    }

    static void Print(Transform node, int depth, StringBuilder text)
    {
        // An object switched off by itself is left out, together with all of its children.
        if (!node.gameObject.activeSelf) return;
        // Components with nothing to show describe as null and are dropped, so a plain node prints
        // only its name.
        var details = node.GetComponents<Component>().Select(Describe).Where(d => d != null);
        text.Append(new string(' ', depth * 2)).Append(node.name);
        foreach (var detail in details) text.Append("  ").Append(detail);
        text.Append('\n');
        for (int i = 0; i < node.childCount; i++) Print(node.GetChild(i), depth + 1, text);
    }

    static string Describe(object value)
    {
        switch (value)
        {
            case TMP_InputField input: return "[input \"" + input.text + "\"]";
            // Linked labels are tested before plain labels because both are TMP_Text. The point
            // adds the rect's x, and its y plus height, to the position: position (100, 200) with
            // rect x -50, y -20 and height 40 gives 50,220.
            case TMP_Text label when label.textInfo.linkCount > 0 && label.transform is RectTransform r:
                return "\"" + label.text + "\" [links, text from " + (r.position.x + r.rect.x) + "," + (r.position.y + r.rect.y + r.rect.height) + "]";
            // An empty label yields null and is left out of the line.
            case TMP_Text label: return string.IsNullOrEmpty(label.text) ? null : "\"" + label.text + "\"";
            case Slider slider: return "[slider " + slider.value.ToString(CultureInfo.InvariantCulture) + "]";
            case Toggle toggle: return "[toggle " + (toggle.isOn ? "on" : "off") + "]";
            case UIButton button: return button.canvasGroup != null && button.canvasGroup.alpha < 1f ? "[button off]" : "[button]";
            // A partly filled image shows its fill before any sprite check, with at most two
            // decimals, so 0.5 prints as fill 0.5.
            case Image image when image.fillAmount < 1f: return "[fill " + image.fillAmount.ToString("0.##", CultureInfo.InvariantCulture) + "]";
            case Image image when image.sprite != null: return "[image " + image.sprite.name + "]";
            case UnityEngine.AI.NavMeshAgent agent: return "[at " + agent.transform.position + " destination " + agent.destination + "]";
            case WorldCreatureController creature when creature.User != null: return "[user at " + new Vector3(creature.User.x, creature.User.y, creature.User.z) + "]";
            case PathCreation.Examples.PathFollower follower: return "[at " + follower.transform.position + " boosts " + follower.BoostCount + "]";
            case AudioSource source when source.isPlaying: return "[playing " + source.clip.name + "]";
            // Any other component prints nothing. This case has to come after the component cases
            // above and before the general cases below.
            case Component _: return null;
            // Strings are matched before IEnumerable, which a string also is, so they are not
            // split into characters.
            case string s: return s;
            case IEnumerable list: return string.Join(", ", list.Cast<object>());
            default: return value.ToString();
        }
    }
}
