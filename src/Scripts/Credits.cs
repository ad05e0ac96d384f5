/*
 * Runs an end-of-game credits screen that scrolls a container of title and name texts and images
 * upward until a final image reaches the top, then plays a short timed thank-you sequence and
 * loads another scene. Update moves the container each frame; once the final image's world y
 * reaches zero it starts ThankYouMessage a single time, and that coroutine ends by calling
 * Continue, which stops the music and hands the scene change to SceneController. Awake and
 * OnDestroy broadcast a matching add and remove of the MainMenu game state while this component
 * exists. GenerateEntries fills the entry list with fixed data and rebuilds the container's
 * children from it and from imageEntries, DumpCredits writes the built texts to a file from the
 * editor context menu, and OnValidate keeps sceneName in step with reloadSceneObject.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class Credits : MonoBehaviour
{
    /// <summary>
    /// One credits block: a title line followed by any number of name lines. names can be null
    /// (entries that never set it) or empty; GenerateEntries handles both by emitting only the
    /// title.
    /// </summary>
    [Serializable]
    private class CreditsEntry
    {
        public string   title;
        public string[] names;
    }

    /// <summary>
    /// One image placed in the credits. isWide is checked first, so a wide entry uses the wide
    /// template whatever isLeft says; only when isWide is false does isLeft choose between the left
    /// and right templates.
    /// </summary>
    [Serializable]
    private class CreditsImageEntry
    {
        public bool   isWide;
        public bool   isLeft;
        public Sprite sprite;
    }

    /// <summary>
    /// Upward scroll rate in units per second, scaled by Time.deltaTime. At 5 and 60 frames per
    /// second the container moves about 0.083 units per frame.
    /// </summary>
    [SerializeField]
    private float verticalSpeed = 5;

    /// <summary>
    /// Scrolling stops once this image's world y position reaches zero, and the same image is faded
    /// out by ThankYouMessage.
    /// </summary>
    [SerializeField]
    private Image finalImage = default;

    [SerializeField]
    private TextMeshProUGUI textTemplate = default;

    [SerializeField]
    private GameObject leftImageTemplate = default;

    [SerializeField]
    private GameObject rightImageTemplate = default;

    [SerializeField]
    private GameObject wideImageTemplate = default;

    [SerializeField]
    private SkipBehaviour skipBehaviour = default;

    [SerializeField]
    private RectTransform creditsContainer = default;

    /// <summary>
    /// Made invisible in Start and faded in and back out by ThankYouMessage.
    /// </summary>
    [SerializeField]
    private TextMeshProUGUI thankYouForPlaying = default;

    /// <summary>
    /// Only its name is used: OnValidate copies it into sceneName, which is what Continue loads.
    /// </summary>
    public UnityEngine.Object reloadSceneObject = default;

    [SerializeField]
    private List<CreditsEntry> entries = new List<CreditsEntry>();

    [SerializeField]
    private List<CreditsImageEntry> imageEntries = new List<CreditsImageEntry>();

    /// <summary>
    /// returningToMenu makes Continue act once; scrolling makes sure ThankYouMessage is started
    /// only once.
    /// </summary>
    private bool returningToMenu = false;
    private bool scrolling       = true;

    [SerializeField]
    private string sceneName = string.Empty;

    private void Awake()
    {
        // Paired with the RemoveGameState broadcast in OnDestroy, so the MainMenu state is held
        // only while this object lives.
        AbstractMessenger<SystemMessages>.Broadcast(SystemMessages.AddGameState, GameState.MainMenu);
    }

    private void Start()
    {
        // CrossFadeAlpha animates the canvas renderer's alpha, so starting that alpha at 0 lets
        // the later fade to 1 show the text.
        thankYouForPlaying.canvasRenderer.SetAlpha(0);
    }

    private void OnDestroy()
    {
        AbstractMessenger<SystemMessages>.Broadcast(SystemMessages.RemoveGameState, GameState.MainMenu);
    }

    private void Update()
    {
        // The world-space check stops movement at the first frame the final image's y is at or
        // above zero; from then on Update returns early every frame and the container stays put.
        if (finalImage.transform.position.y >= 0)
        {
            // StartCoroutine runs ThankYouMessage synchronously up to its first yield, and it sets
            // scrolling to false before that yield, so the coroutine cannot be started again on a
            // later frame.
            if (scrolling && !returningToMenu)
            {
                StartCoroutine(ThankYouMessage());
            }

            return;
        }

        // Transform.Translate with three floats moves in the container's own local axes, so "up"
        // follows the container's rotation.
        creditsContainer.Translate(0, (verticalSpeed * Time.deltaTime), 0);
    }

    /// <summary>
    /// Public entry that stops the music and loads sceneName; ThankYouMessage calls it at the end
    /// of its sequence.
    /// </summary>
    public void Continue()
    {
        // A second call after the scene change has begun is ignored, so the load is requested only
        // once.
        if (returningToMenu)
        {
            return;
        }

        // On the path through ThankYouMessage, StopMusic is broadcast a second time here, since
        // the coroutine already sent it before calling Continue.
        AbstractMessenger<AudioMessages>.Broadcast(AudioMessages.StopMusic);
        returningToMenu = true;
        SceneController.Instance.FadeAndLoadScene(sceneName, false, 0.5f);
    }

    /// <summary>
    /// Timed ending: 2 s wait, final image fades out over 0.5 s, 1 s wait, thank-you text fades in
    /// over 0.5 s, 3.25 s hold, text fades out, music stops, 1 s wait, then Continue. The waits add
    /// up to 7.25 s before the scene load starts.
    /// </summary>
    private IEnumerator ThankYouMessage()
    {
        scrolling = false;
        // The skip object is deactivated for the rest of the sequence.
        skipBehaviour.gameObject.SetActive(false);
        yield return YieldReturns.twoSeconds;
        // The third argument true makes the fade ignore Time.timeScale, so it still runs if the
        // game is paused.
        finalImage.CrossFadeAlpha(0, 0.5f, true);
        yield return YieldReturns.oneSecond;
        thankYouForPlaying.CrossFadeAlpha(1, 0.5f, true);
        // Unlike the cached YieldReturns values, this wait object is created each time the
        // coroutine runs.
        yield return new WaitForSeconds(3.25f);
        thankYouForPlaying.CrossFadeAlpha(0, 0.5f, true);
        AbstractMessenger<AudioMessages>.Broadcast(AudioMessages.StopMusic);
        yield return YieldReturns.oneSecond;
        Continue();
    }

    /// <summary>
    /// Unity calls this in the editor when inspector values change; if reloadSceneObject is unset,
    /// sceneName keeps its last value.
    /// </summary>
    private void OnValidate()
    {
        if (reloadSceneObject)
        {
            sceneName = reloadSceneObject.name;
        }
    }

    /// <summary>
    /// Editor utility run from the component's context menu; it reads the text components currently
    /// under this object, so the credits must already be built.
    /// </summary>
    [ContextMenu("Dump Credits")]
    private void DumpCredits()
    {
        //Dump names to a plain text file
        StreamWriter stream = File.CreateText("Credits.txt");

        // Without includeInactive, inactive texts are skipped; the rest are written in hierarchy
        // order, one text per line.
        foreach (TextMeshProUGUI text in GetComponentsInChildren<TextMeshProUGUI>())
        {
            stream.WriteLine(text.text);
        }

        // Closing the writer flushes the buffered lines to disk; without it the file can be left
        // empty or cut short.
        stream.Close();
    }

    /// <summary>
    /// Replaces the serialized entry list with a fixed set of credits and then rebuilds every child
    /// of creditsContainer from it and from imageEntries. Any entries edited in the inspector are
    /// discarded.
    /// </summary>
    private void GenerateEntries()
    {
        entries = new List<CreditsEntry>();

        entries.Add(new CreditsEntry
        {
            title = "Reverie Knights is",
            names = new string[]
            {
                "A Northwind Forge Studios production in partnership with Meridian Interactive"
            }
        });

        entries.Add(new CreditsEntry
        {
            title = "Developed by Northwind Forge Studios",
            names = new string[]
            {
                "Lumen Reel Animation and Pergola Press"
            }
        });

        entries.Add(new CreditsEntry
        {
            title = "Produced, Directed and Illustrated by",
            names = new string[]
                {"Rowan Halvik"}
        });

        entries.Add(new CreditsEntry
        {
            title = "Script by",
            names = new string[]
            {
                "Tobias Lund", "Based on an original story by Mirek Ostrand"
            }
        });

        entries.Add(new CreditsEntry
        {
            title = "Programming by",
            names = new string[]
                {"Oren Vasko"}
        });

        entries.Add(new CreditsEntry
        {
            title = "Lead Game Design",
            names = new string[]
                {"Ilan Brevik"}
        });

        entries.Add(new CreditsEntry
        {
            title = "Game Design",
            names = new string[]
            {
                "Oren Vasko",
                "Kasper Dunmore"
            }
        });

        entries.Add(new CreditsEntry
        {
            title = "Level Design",
            names = new string[]
                { "Ilan Brevik" }
        });

        entries.Add(new CreditsEntry
        {
            title = "Additional Level Design",
            names = new string[]
                { "Aldo Fenwick", "Kasper Dunmore" }
        });

        entries.Add(new CreditsEntry
        {
            title = "Creative Consultant",
            names = new string[]
                { "Kasper Dunmore" }
        });

        entries.Add(new CreditsEntry
        {
            title = "Project Supervisor",
            names = new string[]
                { "Ilan Brevik", "Oren Vasko" }
        });

        entries.Add(new CreditsEntry
        {
            title = "Character Concept Art",
            names = new string[]
                { "Rowan Halvik" }
        });

        entries.Add(new CreditsEntry
        {
            title = "Scenarios Concept Art",
            names = new string[]
                { "Rowan Halvik", "Bram Tollis", "Nico Arvell" }
        });

        entries.Add(new CreditsEntry
        {
            title = "UI Graphic Design",
            names = new string[]
                { "Tarek Olsby", "Ilan Brevik" }
        });

        entries.Add(new CreditsEntry
        {
            title = "UX",
            names = new string[]
                { "Ilan Brevik", "Oren Vasko" }
        });

        entries.Add(new CreditsEntry
        {
            title = "Character And Scenario Illustration Colors",
            names = new string[]
                { "Sela Varga" }
        });

        entries.Add(new CreditsEntry
        {
            title = "Art Assistant",
            names = new string[]
                { "Nico Arvell" }
        });

        entries.Add(new CreditsEntry
        {
            title = "Visual Effects Support",
            names = new string[]
                { "Nico Arvell" }
        });

        entries.Add(new CreditsEntry
        {
            title = "Logo Design",
            names = new string[]
                { "Dario Vellum" }
        });

        entries.Add(new CreditsEntry
        {
            title = "Key Art",
            names = new string[]
                { "Rowan Halvik", "Dario Vellum" }
        });

        entries.Add(new CreditsEntry
        {
            title = "Game Test",
            names = new string[]
                { "Quill", "Milo Dransk", "Ruben Castel", "Evan Torvik" }
        });

        // An entry with no names array leaves names null; the build loop checks for null and
        // creates only the title text.
        entries.Add(new CreditsEntry
        {
            title = "Lumen Reel Animation"
        });

        entries.Add(new CreditsEntry
        {
            title = "Executive Production",
            names = new string[]
                { "Hollis Marr" }
        });

        entries.Add(new CreditsEntry
        {
            title = "Head of Production",
            names = new string[]
                { "Petra Lindqvist" }
        });

        entries.Add(new CreditsEntry
        {
            title = "Line Producer",
            names = new string[]
                { "Sven Okafor", "Jules Brandt" }
        });

        entries.Add(new CreditsEntry
        {
            title = "Production Coordinator",
            names = new string[]
                { "Noor Halsey", "Ingrid Solberg" }
        });

        entries.Add(new CreditsEntry
        {
            title = "Modeling Supervisor",
            names = new string[]
                { "Caspian Reed" }
        });

        entries.Add(new CreditsEntry
        {
            title = "Modelers",
            names = new string[]
                { "Ezra Polk", "Lior Kestrel Amsel", "Otto Vance", "Mara Quinlan", "Soren Blakely", "Tomas Wren", "Cyrus Bale", "Levi Strand" }
        });

        entries.Add(new CreditsEntry
        {
            title = "Rigging Supervirsor",
            names = new string[]
                { "Greta Holm" }
        });

        entries.Add(new CreditsEntry
        {
            title = "Rigging",
            names = new string[]
                { "Idris Faro", "Ansel Korb", "Yara Pell" }
        });

        entries.Add(new CreditsEntry
        {
            title = "Animation Director",
            names = new string[]
                { "Dmitri Vale" }
        });

        entries.Add(new CreditsEntry
        {
            title = "Animators",
            names = new string[]
                { "Elsa Moravec Tarn", "Hugo Brisk", "Felix Oyelaran", "Rune Calder", "Pavel Indra", "Arlo Finch Sato", "Bastian Loew", "Remy Ostrow", "Magnus Pryor", "Leopold Ashe", "Cassius Rowe" }
        });

        entries.Add(new CreditsEntry
        {
            title = "Light And Render Supervisor",
            names = new string[]
                { "Darian Holt" }
        });

        entries.Add(new CreditsEntry
        {
            title = "Lighting and Render",
            names = new string[]
                { "Jonas Wexley", "Emil Carver", "Soren Blakely" }
        });

        entries.Add(new CreditsEntry
        {
            title = "VFX",
            names = new string[]
                { "Anders Voss", "Livia Marsh", "Tristan Kade", "Nadia Crewe", "Helena Storm", "Lucan Ambrose", "Ivo Kettering", "Enzo Marlowe" }
        });

        entries.Add(new CreditsEntry
        {
            title = "Compositing",
            names = new string[]
                { "Silas Dorne" }
        });

        entries.Add(new CreditsEntry
        {
            title = "T.I.",
            names = new string[]
                { "Oskar Brightwell" }
        });

        entries.Add(new CreditsEntry
        {
            title = "CFO",
            names = new string[]
                { "Corin Abbot" }
        });

        entries.Add(new CreditsEntry
        {
            title = "Accounting Assistant",
            names = new string[]
                { "Anselm Roe", "Clara Whitlow" }
        });

        // An empty names array also gives a title-only block, since the name loop runs zero times.
        entries.Add(new CreditsEntry
        {
            title = "Rusty Cog",
            names = new string[] { }
        });

        entries.Add(new CreditsEntry
        {
            title = "VFX",
            names = new string[]
                { "Zoe Marchetti" }
        });

        entries.Add(new CreditsEntry
        {
            title = "Line Producer",
            names = new string[]
                { "Beatrix Lowell Ferrant" }
        });

        entries.Add(new CreditsEntry
        {
            title = "Tidewater Sound",
            names = new string[] { }
        });

        entries.Add(new CreditsEntry
        {
            title = "Music",
            names = new string[]
                { "Kieran Volkov" }
        });

        entries.Add(new CreditsEntry
        {
            title = "Foley and Sound Design",
            names = new string[]
                { "Amos Tremaine" }
        });

        entries.Add(new CreditsEntry
        {
            title = "Quarry Game Studio",
            names = new string[] { }
        });

        entries.Add(new CreditsEntry
        {
            title = "Additional 3D Character Modeling",
            names = new string[]
                { "Dorian Pike", "Freya Lindell", "Rosa Edelmann", "Gideon Rask", "Lior Amsel" }
        });

        entries.Add(new CreditsEntry
        {
            title = "Additional Character Rigging",
            names = new string[]
                { "Gideon Rask" }
        });

        entries.Add(new CreditsEntry
        {
            title = "Odd Sprites"
        });

        // An empty title still creates a title text object, so this block starts with a blank line
        // above its names.
        entries.Add(new CreditsEntry
        {
            title = string.Empty,
            names = new string[]
                { "Theo Harrow", "Niall Brenton", "Ruairi Stone", "Cole Marden", "Jasper Lyle" }
        });

        entries.Add(new CreditsEntry
        {
            title = "Meridian Interactive"
        });

        entries.Add(new CreditsEntry
        {
            title = "CEO",
            names = new string[]
                { "Gregor Halden" }
        });

        entries.Add(new CreditsEntry
        {
            title = "Meridian Publishing EU"
        });

        entries.Add(new CreditsEntry
        {
            title = "Managing Director",
            names = new string[]
                { "Vera Kolt" }
        });

        entries.Add(new CreditsEntry
        {
            title = "Commercial Director",
            names = new string[]
                { "Boris Kolt" }
        });

        entries.Add(new CreditsEntry
        {
            title = "Head of Marketing & PR",
            names = new string[]
                { "Stellan Dray" }
        });

        entries.Add(new CreditsEntry
        {
            title = "Developer Relations Manager",
            names = new string[]
                { "Yuri Pallas" }
        });

        entries.Add(new CreditsEntry
        {
            title = "Senior Publishing Manager",
            names = new string[]
                { "Radek Simmel" }
        });

        entries.Add(new CreditsEntry
        {
            title = "Associate Project Manager",
            names = new string[]
                { "Emeric Vodan" }
        });

        entries.Add(new CreditsEntry
        {
            title = "Publishing Manager",
            names = new string[]
                { "Bruno Kessel" }
        });

        entries.Add(new CreditsEntry
        {
            title = "Marketing and PR",
            names = new string[]
                { "Ludvik Harn", "Artem Sorel" }
        });

        entries.Add(new CreditsEntry
        {
            title = "Sales manager",
            names = new string[]
                { "Dana Kovari" }
        });

        entries.Add(new CreditsEntry
        {
            title = "Localization by",
            names = new string[]
                { "Verbatim Labs S.A." }
        });

        entries.Add(new CreditsEntry
        {
            title = "Project Manager",
            names = new string[]
                { "Witold Brask" }
        });

        entries.Add(new CreditsEntry
        {
            title = "Verbatim Labs S.A.",
            names = new string[] { }
        });

        entries.Add(new CreditsEntry
        {
            title = "General Manager",
            names = new string[]
                { "Marek Sollen" }
        });

        entries.Add(new CreditsEntry
        {
            title = "Business Development Director",
            names = new string[]
                { "Jerzy Talbot" }
        });

        entries.Add(new CreditsEntry
        {
            title = "Director of Quality Assurance",
            names = new string[]
                { "Bogdan Rell" }
        });

        entries.Add(new CreditsEntry
        {
            title = "QA Project Manager",
            names = new string[]
                { "Kazimir Dunn" }
        });

        entries.Add(new CreditsEntry
        {
            title = "QA Compliance Manager",
            names = new string[]
                { "Tadeus Mott" }
        });

        entries.Add(new CreditsEntry
        {
            title = "QA Lab Managers",
            names = new string[]
                { "Zenon Farrow", "Dominik Vail" }
        });

        entries.Add(new CreditsEntry
        {
            title = "QA Team Leader",
            names = new string[]
                { "Henryk Sable" }
        });

        entries.Add(new CreditsEntry
        {
            title = "QA Functional Testers",
            names = new string[]
                { "Oliwer Crane", "Bartek Heron", "Stefan Lark", "Filip Mercer" }
        });

        entries.Add(new CreditsEntry
        {
            title = "QA Training Manager",
            names = new string[]
                { "Ignacy Wolfe" }
        });

        entries.Add(new CreditsEntry
        {
            title = "IT Manager",
            names = new string[]
                { "Roman Fells" }
        });

        entries.Add(new CreditsEntry
        {
            title = "Many Thanks to:",
            names = new string[]
                { "Odd Sprites", "Elias Brook", "Nina Castor", "Ronan Pierce", "Maxim Terrell", "Irma Gessler", "Lena Gessler", "Pip, Juno and Tess", "Harald Penn", "Walter Cray", "R.T. Alcott", "Quentin Moss", "Ivan Seward", "Edmund Varro" }
        });

        entries.Add(new CreditsEntry
        {
            title = "In Memory of",
            names = new string[]
                { "Min Seo Park", "Juno" }
        });

        //Destroy all existing credits (Children of the container)
        for (int i = creditsContainer.childCount - 1; i >= 0; i--)
        {
            // Iterating from the last child down keeps the remaining indices valid while
            // DestroyImmediate removes children at once. DestroyImmediate rather than Destroy lets
            // this run in edit mode, where deferred destruction is not available.
            DestroyImmediate(creditsContainer.GetChild(i).gameObject);
        }

        //Add images if any
        for (int i = 0; i < imageEntries.Count; i++)
        {
            // Images are added before any text block, so they come first among the container's
            // children.
            CreditsImageEntry imageEntry = imageEntries[i];
            // The template is chosen by isWide first, then isLeft, with the right template as the
            // fallback.
            GameObject container;
            if (imageEntry.isWide)
            {
                container = Instantiate(wideImageTemplate);
            }
            else if (imageEntry.isLeft)
            {
                container = Instantiate(leftImageTemplate);
            }
            else
            {
                container = Instantiate(rightImageTemplate);
            }

            // The clone is named after its sprite, which makes the generated hierarchy readable;
            // this needs a sprite assigned on every image entry.
            container.name = imageEntry.sprite.name;
            // worldPositionStays false keeps the template's local position and size values
            // relative to the new parent instead of preserving its world placement.
            container.transform.SetParent(creditsContainer, false);
            // GetComponentInChildren also checks the container's root object, so the Image may be
            // on the container itself or on a child.
            Image image = container.GetComponentInChildren<Image>();
            image.SetSprite(imageEntry.sprite);
            // Resizes the image's rect to the sprite's pixel dimensions, so each image shows at
            // its own size whatever the template size was.
            image.SetNativeSize();
            // A clone keeps the template's active state, so it is switched on here explicitly.
            container.SetActive(true);
        }

        //Fill credits container
        foreach (CreditsEntry entry in entries)
        {
            // Each entry gets its own GameObject with a VerticalLayoutGroup, named from the title
            // plus " Container", holding the title text and then its name texts stacked
            // vertically.
            GameObject container = new GameObject(entry.title + " Container", typeof(VerticalLayoutGroup));
            // Letting the layout group control child height sizes each text line to its preferred
            // height, so multi-line names do not overlap.
            container.GetComponent<VerticalLayoutGroup>().childControlHeight = true;
            // As with the images, worldPositionStays false keeps local values, and the position is
            // then reset to the container's origin.
            container.transform.SetParent(creditsContainer, false);
            container.transform.localPosition = Vector3.zero;
            // The two-argument Instantiate parents the clone under the block, so the title is
            // always the block's first child.
            TextMeshProUGUI text = Instantiate(textTemplate, container.transform);
            text.text                 = entry.title;
            // Template clones keep the template's active state, so each text is activated
            // explicitly.
            text.gameObject.SetActive(true);

            // Only a null names array is skipped here; an empty one just gives no name lines.
            if (entry.names != null)
            {
                foreach (string name in entry.names)
                {
                    // Each name becomes its own text object placed after the title in the block,
                    // in array order.
                    TextMeshProUGUI newText = Instantiate(textTemplate, container.transform);
                    newText.transform.localPosition = Vector3.zero;
                    newText.text                    = name;
                    newText.gameObject.SetActive(true);
                }
            }
        }
    }
}
