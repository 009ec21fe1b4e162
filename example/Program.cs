// The host's part, and no more: loads the plug-in as BepInEx's chainloader does, then acts as the
// game on RESOURCES_DIR's pictures and text assets and on each TEXT.
using System;
using System.IO;
using System.Linq;
using BepInEx;
using HK_Alvevan;
using TMProOld;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Host
{
    /// <summary>As BepInEx: this program's folder is the plug-in folder, and Awake runs on a new GameObject.</summary>
    public static void Start()
    {
        Paths.PluginPath = AppContext.BaseDirectory;
        new GameObject("BepInEx_Manager").AddComponent<Plugin>();
    }

    /// <summary>
    /// Order matters here. The plug-in is started first so its patches wrap the setters and
    /// Resources.Load before anything below calls them. The title scene is made active before any
    /// picture is set.
    /// </summary>
    static void Main(string[] args)
    {
        Start();
        // Resources.Load reads <name>.txt from this folder, the same folder whose .txt files are
        // listed below, so each text file is loaded back by its own name.
        Resources.AssetFolder = args[0];
        SceneManager.LoadScene("Menu_Title");
        // Sorting makes the output order independent of the file system. A missing folder gives no
        // files, and then only the text arguments are shown.
        var files = Directory.Exists(args[0]) ? Directory.GetFiles(args[0]).OrderBy(f => f).ToArray() : new string[0];

        foreach (var file in files.Where(f => f.EndsWith(".png")))
        {
            // The 2x2 size lasts only until LoadImage takes the real size from the PNG.
            var texture = new Texture2D(2, 2) { name = Path.GetFileNameWithoutExtension(file) };
            texture.LoadImage(File.ReadAllBytes(file));
            var sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f), 100);
            sprite.name = texture.name;
            // Each component gets its own GameObject, so each of the three setters runs once for
            // this picture. The lines printed read the values back from the components, so they
            // show what each holds after its setter ran, not what was passed in.
            var spriteRenderer = new GameObject(texture.name).AddComponent<SpriteRenderer>();
            var image = new GameObject(texture.name).AddComponent<Image>();
            var rawImage = new GameObject(texture.name).AddComponent<RawImage>();
            spriteRenderer.sprite = sprite;
            image.sprite = sprite;
            rawImage.texture = texture;
            Console.WriteLine($"SpriteRenderer: {spriteRenderer.sprite.name} {spriteRenderer.sprite.texture.width}x{spriteRenderer.sprite.texture.height}");
            Console.WriteLine($"Image: {image.sprite.name} {image.sprite.texture.width}x{image.sprite.texture.height}");
            Console.WriteLine($"RawImage: {rawImage.texture.name} {rawImage.texture.width}x{rawImage.texture.height}");
        }
        foreach (var file in files.Where(f => f.EndsWith(".txt")))
        {
            var asset = (TextAsset)Resources.Load(Path.GetFileNameWithoutExtension(file), typeof(TextAsset));
            Console.WriteLine($"TextAsset {asset.name}: {asset.text}");
        }

        var canvas = new GameObject("Canvas");
        // The font is set before the text, so the text setter runs with this font and its material
        // already on the component.
        var perpetua = new TMP_FontAsset { name = "perpetua_tmpro" };
        foreach (var value in args.Skip(1))
        {
            var tmp = new GameObject("Text").AddComponent<TMP_Text>();
            var text = new GameObject("Text").AddComponent<Text>();
            tmp.transform.parent = text.transform.parent = canvas.transform;
            tmp.font = perpetua;
            tmp.alignment = TextAlignmentOptions.TopLeft;
            tmp.text = value;
            text.text = value;
            // Each RunFrame steps every running coroutine once, so whatever the setters started
            // has had two steps before the values are printed.
            MonoBehaviour.RunFrame();
            MonoBehaviour.RunFrame();
            Console.WriteLine($"TMP_Text: {tmp.text} | RTL {tmp.isRightToLeftText} | {tmp.alignment} | {tmp.font.name}");
            // Nothing here gives the Text a font, hence the null check; a font set by the plug-in
            // shows its name.
            Console.WriteLine($"Text: {text.text} | {text.font?.name}");
        }
    }
}
