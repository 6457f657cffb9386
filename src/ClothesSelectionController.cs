/*
 * Runs an interactive editor that assigns clothing images to each of 16 body parts for every
 * class, variation and level, and previews them on a pair of skeletons for the variation's gender.
 * At startup it scans the folder above the data path for PNG files whose names encode class,
 * gender, part and id, and reads their pixel offsets from a JSON file. It then restores the
 * selections saved in PlayerPrefs. Keyboard and mouse input in OnGUI and Update move a selection
 * cursor across three category labels and sixteen part labels, cycle images, and apply each change
 * to PlayerPrefs and the on-screen sprites. Held-I shortcuts copy and paste outfits, toggle hair,
 * save and load the whole table as JSON, and run an external packer to export one atlas per
 * outfit.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;
using System.IO;

public class ClothesSelectionController : MonoBehaviour
{
    /// <summary>
    /// Only SELECTING_CATEGORY and SELECTING_CLOTHES drive input handling; the other values are set
    /// temporarily while a save, load or export runs and are restored afterwards.
    /// </summary>
    public enum ClothesSelection_State
    {
        INITIALIZING,
        SELECTING_CATEGORY,
        SELECTING_CLOTHES,
        SAVING,
        LOADING,
        EXPORTING
    }

    /// <summary>
    /// Values are used directly as part indices into the Clothes lists, PART_ACRONS, PART_NAMES and
    /// TxtParts, so their order must match those arrays; 0-2 of each limb run from LA0 to LA2 and
    /// so on.
    /// </summary>
    public enum ClothesSelection_PartsSequence
    {
        HEAD = 0,
        NECK,
        CHEST,
        LA0,
        LA1,
        LA2,
        RA0,
        RA1,
        RA2,
        LL0,
        LL1,
        LL2,
        RL0,
        RL1,
        RL2,
        HIPS
    }

    public const int NUM_PARTS = 16;
    public const int NUM_CATEGORIES = 3;
    public const int NUM_CLASSES = 5;
    private string[] PART_NAMES = new string[NUM_PARTS]{ "Head", "Neck", "Chest", "Left Arm 0", "Left Arm 1", "Left Arm 2", "Right Arm 0", "Right Arm 1", "Right Arm 2", "Left Leg 0", "Left Leg 1", "Left Leg 2", "Right Leg 0", "Right Leg 1", "Right Leg 2", "Hips"};
    /// <summary>
    /// Each acronym is the third underscore-separated token of an image file name, the key under
    /// that class and gender in the offsets JSON, and the per-part key in the saved outfit JSON.
    /// IndexOf on this list turns a token back into a part index.
    /// </summary>
    private List<string> PART_ACRONS = new List<string>(new string[NUM_PARTS]{ "hec", "nec", "chc", "lac0", "lac1", "lac2", "rac0", "rac1", "rac2", "llc0", "llc1", "llc2", "rlc0", "rlc1", "rlc2", "hic"});
    /// <summary>
    /// Per part and gender (0 male, 1 female), the sprite's local position the first time it was
    /// shown; image offsets are always added to this base, so repeated changes do not accumulate.
    /// </summary>
    private Vector3[,] ORIGINAL_POS = new Vector3[NUM_PARTS,2];
    private bool[,] ORIGINAL_POS_CACHED = new bool[NUM_PARTS, 2];
    private string[] CATEGORIES_NAMES = new string[NUM_CATEGORIES] {"Class", "Variation", "Level"};
    private string[] CLASS_NAMES = new string[NUM_CLASSES] { "Goalkeeper", "Defender", "Middle Defense", "Middle Offensive", "Striker" };
    private string[] CLASS_ACRONIMS = new string[NUM_CLASSES] { "GK", "DEF", "MIDDEF", "MIDOFF", "STR" };
    private string[][] VARIANT_NAMES = new string[NUM_CLASSES][]
    {
        new string[7]{ "Butterfingers", "Determined", "Steady", "Lucky", "Safehands", "Beargrip", "Irongrip" },
        new string[7]{ "Mediocre", "Dependable", "Sturdy", "Trusty", "Hardfoot", "Bulletproof", "Steelwall" },
        new string[7]{ "Average", "Respectable", "Solid", "Extreme", "Wonderful", "Starstruck", "The Boss" },
        new string[7]{ "Dizzy", "Cautious", "Rushing", "Scarfaced", "The Mighty", "Alphadog", "Wingfoot" },
        new string[8]{ "Sleeping", "Dazzling", "Dragonfoot", "Swiftfoot", "The Train", "Bigticket", "Unstoppable", "Bullseye" }
    };

    /// <summary>
    /// Gender per variation, parallel to VARIANT_NAMES; "M" picks the male skeletons and index 0 of
    /// the per-gender tables, and any other value picks the female ones.
    /// </summary>
    private string[][] VARIANT_GENDERS = new string[NUM_CLASSES][]
    {
        new string[7]{ "M", "F", "M", "F", "M", "F", "M" },
        new string[7]{ "M", "F", "M", "M", "F", "M", "F" },
        new string[7]{ "M", "M", "F", "M", "F", "F", "M" },
        new string[7]{ "M", "F", "M", "M", "F", "M", "F" },
        new string[8]{ "M", "M", "F", "M", "F", "M", "F", "M" }
    };

    /// <summary>
    /// Number of levels for each variation of each class; row lengths also define how many
    /// variations a class has, so the Clothes and ShowHair shapes, navigation wrap-around and the
    /// save, load and export loops all follow this table. For example, class 4 has 8 variations and
    /// its last one has a single level.
    /// </summary>
    private int[][] LEVEL_QUANT = new int[NUM_CLASSES][]
    {
        new int[7]{ 1, 2, 3, 3, 3, 3, 1 },
        new int[7]{ 1, 2, 3, 3, 3, 3, 2 },
        new int[7]{ 1, 2, 3, 3, 3, 3, 2 },
        new int[7]{ 1, 2, 3, 3, 3, 3, 2 },
        new int[8]{ 1, 2, 3, 3, 3, 3, 2, 1 }
    };

    /// <summary>
    /// Folder that holds the clothing PNGs and the offsets file; set once in LoadImagesFromDisk and
    /// reused when loading textures and building export command lines.
    /// </summary>
    private string path;
    /// <summary>
    /// Per part and gender, the PNG file names found on disk, in directory enumeration order.
    /// PartOffsets holds the matching world-space offset at the same list index.
    /// </summary>
    private List<string>[,] PartImages = new List<string>[NUM_PARTS, 2];
    private List<Vector3>[,] PartOffsets = new List<Vector3>[NUM_PARTS, 2];
    /// <summary>
    /// Indexed [class][variation][level][part]; each entry is a PNG file name or the literal
    /// "none", which hides that part's sprite.
    /// </summary>
    private List<string>[][][] Clothes;
    /// <summary>
    /// Same [class][variation][level] shape as Clothes; true shows the first skeleton's hair
    /// sprite.
    /// </summary>
    private bool[][][] ShowHair;
    /// <summary>
    /// Separate clipboards per gender, so an outfit copied from a male variation can only be pasted
    /// onto male variations. A null first entry means nothing has been copied yet.
    /// </summary>
    private string[] ClipboardClothesM = new string[NUM_PARTS];
    private string[] ClipboardClothesF = new string[NUM_PARTS];
    private bool ClipboardHairM;
    private bool ClipboardHairF;
    private ClothesSelection_State state;

    public PlayerSkeletonController SkeletonMale1;
    public PlayerSkeletonController SkeletonMale2;
    public PlayerSkeletonController SkeletonFemale1;
    public PlayerSkeletonController SkeletonFemale2;
    public tk2dTextMesh[] TxtTitle;             // 0 -> class, 1 -> index, 2 -> level;
    public tk2dTextMesh[] TxtParts;             // 0->head, 1->neck, 2->chest, 3..5->leftarm, 6..8->rightarm, 9..11->leftleg, 12..14->rightleg, 15->hips
    public tk2dTextMesh TxtInfo;
    public tk2dTextMesh TxtInput;
    /// <summary>
    /// In SELECTING_CATEGORY this is 0 for class, 1 for variation and 2 for level; in
    /// SELECTING_CLOTHES it is a part index from 0 to NUM_PARTS - 1.
    /// </summary>
    private int currentSelection;
    private int currentClass;
    private int currentVariation;
    private int currentLevel;
    /// <summary>
    /// Index into the current part's PartImages list for the current gender, or -1 when the part is
    /// "none" or its stored name is not in the list.
    /// </summary>
    private int currentImage;
    /// <summary>
    /// Seconds left before the preview advances to the next animation.
    /// </summary>
    private float currentTimeAnim;
    private int currentAnim;
    private bool isAnimating;
    /// <summary>
    /// Both preview lists have four entries at the same positions; Update wraps currentAnim using
    /// the male list's length for both.
    /// </summary>
    PlayerAnimations[] animationsMale = new PlayerAnimations[4] { PlayerAnimations.Idle_0, PlayerAnimations.chear_1, PlayerAnimations.Run_slow, PlayerAnimations.Sad_man_3 };
    PlayerAnimations[] animationsFemale = new PlayerAnimations[4] { PlayerAnimations.Idle_0, PlayerAnimations.chear_9, PlayerAnimations.Run_new_1, PlayerAnimations.Sad_man_3 };
    private string inputText = string.Empty;
    private const float TIME_ANIM = 3f;

    // Use this for initialization
    void Start()
    {
        // Images must be indexed before anything is shown, because UpdateCharacter looks up
        // offsets in PartImages and PartOffsets.
        LoadImagesFromDisk();
        LoadClothInfo();
        currentTimeAnim = TIME_ANIM;
        currentSelection = 0;
        currentClass = 0;
        currentVariation = 0;
        currentLevel = 0;
        // The first category label starts out selected, and the first variation of the first class
        // is shown at level 1.
        state = ClothesSelection_State.SELECTING_CATEGORY;
        UpdateGUI();
        UpdateTitle();
        UpdateDesc();
        UpdateCharacter();
        UpdateInput();
        UpdateHair();
    }

    // Update is called once per frame
    void Update()
    {
        // While animating, every TIME_ANIM seconds both active skeletons switch to the next
        // preview animation. Space sets the timer to 0, so the switch happens on the next frame
        // and the first clip played is index 1, not 0.
        if (isAnimating)
        {
            currentTimeAnim -= Time.deltaTime;
            if (currentTimeAnim < 0)
            {
                currentTimeAnim = TIME_ANIM;
                string gender = VARIANT_GENDERS[currentClass][currentVariation];
                PlayerSkeletonController skeleton1 = (gender == "M" ? SkeletonMale1 : SkeletonFemale1);
                PlayerSkeletonController skeleton2 = (gender == "M" ? SkeletonMale2 : SkeletonFemale2);
                // Wraps after the last entry: with four entries, 3 becomes 4, which is above 3, so
                // it resets to 0.
                currentAnim++;
                if (currentAnim > animationsMale.Length - 1)
                {
                    currentAnim = 0;
                }
                skeleton1.SetAnimation((gender == "M" ? animationsMale[currentAnim] : animationsFemale[currentAnim]), true, 0.25f);
                skeleton2.SetAnimation((gender == "M" ? animationsMale[currentAnim] : animationsFemale[currentAnim]), true, 0.25f);
            }
        }
        // A left click is turned into a 2D world point and tested against 2D colliders; the text
        // mesh on the hit object, which may be null, is handed to SelectItem.
        if (Input.GetMouseButtonDown(0))
        {
            Vector3 mpos = Input.mousePosition;
            Vector2 mw = new Vector2(Camera.main.ScreenToWorldPoint(mpos).x, Camera.main.ScreenToWorldPoint(mpos).y);
            Collider2D col = Physics2D.OverlapPoint(mw);
            if (col != null)
            {
                SelectItem(col.gameObject.GetComponent<tk2dTextMesh>());
            }
        }
    }

    /// <summary>
    /// Finds the clicked label among the three category titles first and then among the sixteen
    /// part labels, and switches state and cursor to match. A label that matches neither list
    /// changes nothing.
    /// </summary>
    private void SelectItem(tk2dTextMesh label)
    {
        int index = -1;
        // Equality on Unity objects compares the component references, so only the exact label
        // instances in the arrays match.
        for (int i = 0; i < NUM_CATEGORIES; i++)
        {
            if (TxtTitle[i] == label)
            {
                index = i;
                break;
            }
        }
        if (index != -1)
        {
            state = ClothesSelection_State.SELECTING_CATEGORY;
            currentSelection = index;
            UpdateGUI();
            UpdateDesc();
            inputText = string.Empty;
            UpdateInput();
            return;
        }
        // index is still -1 here, because a title match has already returned.
        for (int i = 0; i < NUM_PARTS; i++)
        {
            if (TxtParts[i] == label)
            {
                index = i;
                break;
            }
        }
        if (index != -1)
        {
            state = ClothesSelection_State.SELECTING_CLOTHES;
            currentSelection = index;
            // The current image index has to be recomputed from the stored file name so that later
            // up or down presses cycle from the image that is actually shown.
            int idxGender = VARIANT_GENDERS[currentClass][currentVariation] == "M" ? 0 : 1;
            List<string> lst = this.PartImages[currentSelection, idxGender];
            currentImage = lst.IndexOf(this.Clothes[currentClass][currentVariation][currentLevel][currentSelection]);
            UpdateGUI();
            UpdateDesc();
            inputText = string.Empty;
            UpdateInput();

            return;
        }
    }

    /// <summary>
    /// Fills PartImages and PartOffsets by scanning the folder above the data path for PNG files
    /// and reading each file's offset from clothes_offset.txt. A file whose name does not split
    /// into a known gender and part acronym is only logged.
    /// </summary>
    private void LoadImagesFromDisk()
    {
        // The data path's parent folder is used, so the images and JSON files live next to the
        // application's data folder rather than inside it.
        path = Application.dataPath + "/../";

        for (int i = 0; i < NUM_PARTS; i++)
        {
            PartImages[i, 0] = new List<string>();
            PartImages[i, 1] = new List<string>();
            PartOffsets[i, 0] = new List<Vector3>();
            PartOffsets[i, 1] = new List<Vector3>();
        }

        // open offset file and load it in ram
        StreamReader r = new StreamReader(path + "/clothes_offset.txt");
        string jsonString = r.ReadToEnd();
        ArrayList dataset = MiniJSON.JsonDecode(jsonString) as ArrayList;
        r.Close();
        // Only the first element of the top-level JSON array is read; it maps class token to
        // gender to part acronym to a list of {x, y} entries.
        Hashtable itemList = dataset[0] as Hashtable;

        DirectoryInfo d = new DirectoryInfo(path);
        FileInfo[] Files = d.GetFiles();
        // Only names ending in ".png" are considered; the order of each part's list follows the
        // order GetFiles returns.
        List<FileInfo> infos = Files.AsQueryable().Where(f => f.Name.EndsWith(".png")).ToList();
        foreach (FileInfo fi in infos)
        {
            // Splitting on both '_' and '.' turns "gk_m_lac0_2.png" into ["gk", "m", "lac0", "2",
            // "png"]: class token, gender, part acronym and a 1-based id. A name with fewer than
            // three tokens makes the indexing below throw.
            string[] parts = fi.Name.Split(new char[2] {'_', '.'});
            string gend = parts[1];
            // Gender "m" maps to 0, "f" to 1, and anything else to -1, which sends the file to the
            // log branch.
            int index = gend == "m" ? 0 : gend == "f" ? 1 : -1;
            string acron = parts[2];
            int part = PART_ACRONS.IndexOf(acron);
            if (part >=0 && index >=0)
            {
                this.PartImages[part, index].Add (fi.Name);

                // search for offset values in dictionary
                Hashtable ls = itemList[parts[0]] as Hashtable;
                // Each lookup assumes the key exists in the offsets JSON; a missing class, gender
                // or part key yields null and the next indexing throws, which stops the scan
                // partway.
                Hashtable ls2 = ls[gend] as Hashtable;
                ArrayList ls3 = ls2[parts[2]] as ArrayList;
                // The id token is 1-based, so "lac0_2" reads the second entry of that part's
                // offset list.
                Hashtable ls4 = ls3[int.Parse(parts[3]) - 1] as Hashtable;
                Vector3 offset = new Vector3(float.Parse(ls4["x"].ToString()), float.Parse(ls4["y"].ToString()), 0);
                // Pixel offsets become world units: with 100 pixels per meter, x = 32 becomes
                // 0.32.
                offset = offset / tk2dCamera.Instance.CameraSettings.orthographicPixelsPerMeter;
                this.PartOffsets[part, index].Add(offset);
            }
            else
            {
                Debug.Log("Image " + fi.Name + " has wrong name pattern");
                Debug.Log("(it should be <class>_<gender>_<part>_<id>.png)");
            }
        }
    }
    
    /// <summary>
    /// Builds the Clothes and ShowHair jagged arrays in the shape given by LEVEL_QUANT and fills
    /// them from PlayerPrefs. Keys look like "clothes_2_1_0_3" for class 2, variation 1, level 0,
    /// part 3. Unsaved entries default to "none" and to showing hair.
    /// </summary>
    private void LoadClothInfo()
    {
        Clothes = new List<string>[NUM_CLASSES][][];
        ShowHair = new bool[NUM_CLASSES][][];
        for (int i=0; i<NUM_CLASSES; i++)
        {
            Clothes[i] = new List<string>[LEVEL_QUANT[i].Length][];
            ShowHair[i] = new bool[LEVEL_QUANT[i].Length][];
            for (int j=0; j<Clothes[i].Length; j++)
            {
                Clothes[i][j] = new List<string>[LEVEL_QUANT[i][j]];
                ShowHair[i][j] = new bool[LEVEL_QUANT[i][j]];
                for (int l=0; l<Clothes[i][j].Length; l++)
                {
                    Clothes[i][j][l] = new List<string>();
                    for (int m=0; m<NUM_PARTS; m++)
                    {
                        // Stored values are full file names such as "x.png" or "none", exactly as
                        // SaveClothInfo writes them.
                        string str = PlayerPrefs.GetString("clothes_" + i + "_" + j + "_" + l + "_" + m, "none");
                        Clothes[i][j][l].Add(str);
                    }
                    bool showHair = PlayerPrefs.GetInt("hair_" + i + "_" + j + "_" + l, 1) == 1 ? true : false;
                    ShowHair[i][j][l] = showHair;
                }
            }
        }
    }

    /// <summary>
    /// Maps each left arm and left leg segment to the same segment on the right side and back: 3-5
    /// pair with 6-8 and 9-11 with 12-14, so 4 returns 7. Head, neck, chest, hips and any other
    /// value return -1, meaning there is no mirrored part.
    /// </summary>
    private int GetTwinPart(int partIndex)
    {
        if (partIndex == 3)
            return 6;
        if (partIndex == 6)
            return 3;
        if (partIndex == 4)
            return 7;
        if (partIndex == 7)
            return 4;
        if (partIndex == 5)
            return 8;
        if (partIndex == 8)
            return 5;
        if (partIndex == 9)
            return 12;
        if (partIndex == 12)
            return 9;
        if (partIndex == 10)
            return 13;
        if (partIndex == 13)
            return 10;
        if (partIndex == 11)
            return 14;
        if (partIndex == 14)
            return 11;
        return -1;
    }

    /// <summary>
    /// Writes a single part of one outfit to PlayerPrefs under the same key format that
    /// LoadClothInfo reads, so every edit persists immediately.
    /// </summary>
    private void SaveClothInfo(int classIndex, int variantIndex, int levelIndex, int partIndex)
    {
        PlayerPrefs.SetString("clothes_" + classIndex + "_" + variantIndex + "_" + levelIndex + "_" + partIndex, Clothes[classIndex][variantIndex][levelIndex][partIndex]);
    }

    /// <summary>
    /// Stores the hair flag as 1 or 0, matching LoadClothInfo's default of 1 for shown.
    /// </summary>
    private void SaveHairInfo(int classIndex, int variantIndex, int levelIndex)
    {
        PlayerPrefs.SetInt("hair_" + classIndex + "_" + variantIndex + "_" + levelIndex, (this.ShowHair[classIndex][variantIndex][levelIndex] ? 1 : 0));
    }

    // Loads data from file
    private void LoadFromFile()
	{
        // Replaces every outfit in memory with the contents of evolution_clothes.json, using the
        // layout SaveToFile writes. Loaded values are not written to PlayerPrefs here; each one is
        // persisted only when that part or hair flag is next edited or pasted.
        string basepath = Application.dataPath + "/../";
        string path = basepath + "/evolution_clothes.json";

        // A missing file only reports this in the input label and returns before anything is
        // changed.
        if (!File.Exists(basepath + "/evolution_clothes.json"))
        {
            TxtInput.text = "<evolution_clothes.json not found>";
            return;
        }
        inputText = string.Empty;
		// The state is switched to LOADING for the duration and the previous one is put back at
		// the end, so navigation resumes where it was.
		ClothesSelection_State prevState = this.state;
        this.state = ClothesSelection_State.LOADING;
        TxtInput.text = "<Loading>";

		StreamReader r = new StreamReader(path);
		string jsonString = r.ReadToEnd();
		Hashtable dataset = MiniJSON.JsonDecode(jsonString) as Hashtable;
		r.Close();

		for (int j = 0; j < NUM_CLASSES; j++)
		{
			// Class keys are the lowercase acronyms, e.g. "gk". Entries are read by position, so
			// the file must hold at least as many variations and levels as LEVEL_QUANT expects, or
			// the casts and indexing throw with earlier outfits already overwritten.
			ArrayList variations = (ArrayList) dataset[CLASS_ACRONIMS[j].ToLower()];
			for (int i = 0; i < LEVEL_QUANT[j].Length; i++)
			{
				Hashtable variation = (Hashtable) variations[i];
				ArrayList levels = (ArrayList) variation["levels"];
				for (int level = 0; level < LEVEL_QUANT[j][i]; level++)
				{
					Hashtable ch = (Hashtable) levels[level];

					for (int k = 0; k < NUM_PARTS; k++)
					{
						// Saved names have no extension, so ".png" is added back; a missing part
						// key gives null plus ".png", which is just ".png".
						Clothes[j][i][level][k] = (string) (ch[PART_ACRONS[k]]) + ".png";
						// A saved "none" turns into "none.png" after the extension is added and
						// has to be mapped back to the marker that hides the sprite.
						if (Clothes[j][i][level][k] == "none.png")
						{
							Clothes[j][i][level][k] = "none";
						}
					}
					// The unboxing cast requires "showhair" to be a JSON boolean.
					ShowHair[j][i][level] = (bool) ch["showhair"];
				}
			}
		}
		// Only the outfit currently shown is refreshed; other outfits appear when they are next
		// selected.
		state = prevState;
        TxtInput.text = "<Loaded>";
        UpdateCharacter();
		UpdateDesc();
    }

    // Dumps data to file
    private void SaveToFile()
    {
        // Serialises every outfit to evolution_clothes.json as {classAcronym: [ {gender, levels: [
        // {partAcronym: name, ..., showhair} ] } ] }, overwriting any existing file.
        string basepath = Application.dataPath + "/../";
        inputText = string.Empty;
        ClothesSelection_State prevState = this.state;
        this.state = ClothesSelection_State.SAVING;
        TxtInput.text = "<Saving>";

        Hashtable hashClasses = new Hashtable();

        for (int j = 0; j < NUM_CLASSES; j++)
        {
            ArrayList alVariations = new ArrayList();
            hashClasses.Add(CLASS_ACRONIMS[j].ToLower(), alVariations);
            for (int i = 0; i < LEVEL_QUANT[j].Length; i++)
            {
                Hashtable va = new Hashtable();
                alVariations.Add(va);
                // Gender is written in lowercase; LoadFromFile does not read it back, because
                // genders come from VARIANT_GENDERS.
                va.Add("gender", VARIANT_GENDERS[j][i].ToLower());
                ArrayList alLevels = new ArrayList();
                va.Add("levels", alLevels);

                for (int level = 0; level < LEVEL_QUANT[j][i]; level++)
                {
                    Hashtable levels = new Hashtable();
                    alLevels.Add(levels);
                    for (int k = 0; k < NUM_PARTS; k++)
                    {
                        // The ".png" extension is stripped so the file holds bare names; "none"
                        // passes through unchanged.
                        levels.Add(PART_ACRONS[k], Clothes[j][i][level][k].Replace(".png", string.Empty));
                    }
                    // The indexer is used instead of Add, so the key is set even though all part
                    // keys are added first.
                    levels["showhair"] = ShowHair[j][i][level];
                }
            }
        }

        string result = MiniJSON.JsonEncode(hashClasses);
        string path = basepath + "/evolution_clothes.json";
        File.WriteAllText(path, result);
		state = prevState;
        TxtInput.text = "<Saved>";
    }

    /// <summary>
    /// For every class, variation and level with at least one visible part, runs the external
    /// packer on that outfit's PNGs to produce
    /// cloth_&lt;class&gt;_&lt;variation&gt;_&lt;level&gt;.png and .bytes in ExportedAtlases. Each
    /// run blocks until it exits, so the editor is unresponsive for the whole export.
    /// </summary>
    private void ExportAtlases()
    {
        inputText = string.Empty;
        ClothesSelection_State prevState = this.state;
        this.state = ClothesSelection_State.EXPORTING;
        TxtInput.text = "<Exporting>";

        // The packer is looked for at a fixed macOS location first and then at a fixed Windows
        // location; if neither exists the export stops before touching the output folder.
        string exe = "/Applications/TexturePacker.app/Contents/MacOS/TexturePacker";
        if (!File.Exists(exe))
        {
            exe = "C:\\Program Files\\CodeAndWeb\\TexturePacker\\bin\\TexturePacker.exe";
        }
        if (!File.Exists(exe))
        {
            state = prevState;
            TxtInput.text = "<TexturePacker not found>";
            return;
        }

        // The output folder is deleted recursively and recreated, so atlases from earlier exports
        // for outfits that are now empty do not remain.
        string export = Application.dataPath + "/../ExportedAtlases";
        if (Directory.Exists(export))
        {
            Directory.Delete(export, true);
        }
        Directory.CreateDirectory(export);

        for (int j = 0; j < NUM_CLASSES; j++)
        {
            for (int i = 0; i < LEVEL_QUANT[j].Length; i++)
            {
                for (int level = 0; level < LEVEL_QUANT[j][i]; level++)
                {
                    // Space-separated list of full image paths; outfits where every part is "none"
                    // leave it empty and are skipped.
                    string files = string.Empty;
                    for (int k = 0; k < NUM_PARTS; k++)
                    {
                        if (Clothes[j][i][level][k] != "none")
                        {
                            files += " " + this.path + "/" + Clothes[j][i][level][k];
                        }
                    }
                    if (files != string.Empty)
                    {
                        string cname = "cloth_" + j + "_" + i + "_" + level;
                        // Paths are joined with spaces and not quoted, so the command line relies
                        // on the folder paths having no spaces. For example, class 0 variation 2
                        // level 1 writes cloth_0_2_1.png and cloth_0_2_1.bytes.
                        string cmd = "--format 2dtoolkit --force-publish --algorithm MaxRects --size-constraints POT --sheet " + export + "/" + cname + ".png --data " + export + "/" + cname + ".bytes" + files;
                        System.Diagnostics.Process proc = new System.Diagnostics.Process();
                        proc.StartInfo.FileName = exe;
                        proc.StartInfo.Arguments = cmd;
                        proc.StartInfo.CreateNoWindow = true;
                        proc.StartInfo.UseShellExecute = false;
                        proc.StartInfo.RedirectStandardError = true;
                        proc.StartInfo.RedirectStandardOutput = true;
                        // Both output streams are redirected and routed to OutputExporting, which
                        // logs each event to the console.
                        proc.EnableRaisingEvents = true;
                        proc.ErrorDataReceived += new System.Diagnostics.DataReceivedEventHandler(OutputExporting);
                        proc.OutputDataReceived += new System.Diagnostics.DataReceivedEventHandler(OutputExporting);
                        proc.Start();
                        // Waiting here keeps runs sequential; the next outfit's packer starts only
                        // after this one exits.
                        proc.WaitForExit();
                        int status = proc.ExitCode;
                    }
                }
            }
        }

        state = prevState;
        TxtInput.text = "<Exported>";
    }

    void OutputExporting(object sender, System.Diagnostics.DataReceivedEventArgs e)
    {
        Debug.Log(e);
    }

    void OnGUI()
    {
        if (Event.current.type == EventType.KeyDown)
        {
            if (Event.current.keyCode == KeyCode.UpArrow)
            {
                if (state == ClothesSelection_State.SELECTING_CATEGORY)
                {
                    // Changing the class resets variation and level to 0, because the new class
                    // may have fewer variations or levels.
                    if (currentSelection == 0)
                    {
                        currentClass++;
                        if (currentClass == NUM_CLASSES)
                        {
                            currentClass = 0;
                        }
                        currentVariation = 0;
                        currentLevel = 0;
                    }
                    else if (currentSelection == 1)
                    {
                        currentVariation++;
                        // Wraps at the current class's variation count; for class 4 that is 8, so
                        // variation 7 goes back to 0.
                        if (currentVariation == this.LEVEL_QUANT[currentClass].Length)
                        {
                            currentVariation = 0;
                        }
                        currentLevel = 0;
                    }
                    else if (currentSelection == 2)
                    {
                        // With a single level there is nothing to cycle, so the handler returns
                        // before any refresh.
                        if (this.LEVEL_QUANT[currentClass][currentVariation] == 1)
                        {
                            return;
                        }
                        currentLevel++;
                        if (currentLevel == this.LEVEL_QUANT[currentClass][currentVariation])
                        {
                            currentLevel = 0;
                        }
                    }
                    // After any category change the titles, description, visible skeleton gender,
                    // all sprites and the hair are refreshed, because the whole outfit may have
                    // changed.
                    UpdateGUI();
                    UpdateTitle();
                    UpdateDesc();
                    UpdateCharacter();
                    UpdateHair();
                    inputText = string.Empty;
                    UpdateInput();
                }
                else if (state == ClothesSelection_State.SELECTING_CLOTHES)
                {
                    // Cycles through the images plus one "none" slot. With 3 images, index 2
                    // becomes 3, which equals Count and becomes -1 ("none"); the next press gives
                    // 0.
                    currentImage++;
                    int idxGender = VARIANT_GENDERS[currentClass][currentVariation] == "M" ? 0 : 1;
                    List<string> lst = this.PartImages[currentSelection, idxGender];
                    if (currentImage == lst.Count)
                    {
                        currentImage = -1;
                    }
                    if (currentImage == -1)
                    {
                        this.Clothes[currentClass][currentVariation][currentLevel][currentSelection] = "none";
                    }
                    else
                    {
                        this.Clothes[currentClass][currentVariation][currentLevel][currentSelection] = this.PartImages[currentSelection, idxGender][currentImage];
                    }
                    // Each change is saved and applied to its sprite at once rather than batched.
                    SaveClothInfo(currentClass, currentVariation, currentLevel, currentSelection);
                    this.UpdateCharacterCloth((ClothesSelection_PartsSequence)currentSelection);

                    // Without Shift, the mirrored limb segment gets the image at the same index in
                    // its own list, so left and right stay matched. Holding Shift edits only one
                    // side.
                    if (!Input.GetKey(KeyCode.LeftShift) && !Input.GetKey(KeyCode.RightShift))
                    {
                        // get twin part
                        int twinPart = GetTwinPart(currentSelection);
                        if (twinPart != -1)
                        {
                            // The twin list is indexed by position, so this relies on the twin
                            // part's list having at least as many images as the current one.
                            this.Clothes[currentClass][currentVariation][currentLevel][twinPart] = currentImage > -1 ? this.PartImages[twinPart, idxGender][currentImage] : "none";
                            SaveClothInfo(currentClass, currentVariation, currentLevel, twinPart);
                            this.UpdateCharacterCloth((ClothesSelection_PartsSequence)twinPart);
                        }
                    }
                    UpdateDesc();
                    inputText = string.Empty;
                    UpdateInput();
                }                
            }
            else if (Event.current.keyCode == KeyCode.DownArrow)
            {
                // Mirrors the Up branch in the opposite direction; the wrap-arounds go to the last
                // class, variation or level instead of 0.
                if (state == ClothesSelection_State.SELECTING_CATEGORY)
                {
					if (currentSelection == 0)
					{
						currentClass--;
						if (currentClass == -1)
						{
							currentClass = NUM_CLASSES-1;
						}
						currentVariation = 0;
						currentLevel = 0;
					}
					else if (currentSelection == 1)
					{
						currentVariation--;
						if (currentVariation == -1)
						{
							currentVariation = this.LEVEL_QUANT[currentClass].Length-1;
						}
						currentLevel = 0;
					}
					else if (currentSelection == 2)
					{
						if (this.LEVEL_QUANT[currentClass][currentVariation] == 1)
						{
							return;
						}
						currentLevel--;
						if (currentLevel == -1)
						{
							currentLevel = this.LEVEL_QUANT[currentClass][currentVariation]-1;
						}
					}
					UpdateGUI();
					UpdateTitle();
					UpdateDesc();
					UpdateCharacter();
                    UpdateHair();
                    inputText = string.Empty;
					UpdateInput();
                }
                else if (state == ClothesSelection_State.SELECTING_CLOTHES)
                {
					int idxGender = VARIANT_GENDERS[currentClass][currentVariation] == "M" ? 0 : 1;
					currentImage--;
					// Going down from -1 ("none") reaches -2, which wraps to the last image; so
					// with 3 images the sequence is 0, -1, 2, 1, 0.
					if (currentImage == -2)
					{
						List<string> lst = this.PartImages[currentSelection, idxGender];
						currentImage = lst.Count-1;
					}
					if (currentImage == -1)
					{
						this.Clothes[currentClass][currentVariation][currentLevel][currentSelection] = "none";
					}
					else
					{
						this.Clothes[currentClass][currentVariation][currentLevel][currentSelection] = this.PartImages[currentSelection, idxGender][currentImage];
					}
					SaveClothInfo(currentClass, currentVariation, currentLevel, currentSelection);
					UpdateCharacterCloth((ClothesSelection_PartsSequence)currentSelection);

					if (!Input.GetKey(KeyCode.LeftShift) && !Input.GetKey(KeyCode.RightShift))
					{
						// get twin part
						int twinPart = GetTwinPart(currentSelection);
						if (twinPart != -1)
						{
							this.Clothes[currentClass][currentVariation][currentLevel][twinPart] = currentImage > -1 ? this.PartImages[twinPart, idxGender][currentImage] : "none";
							SaveClothInfo(currentClass, currentVariation, currentLevel, twinPart);
							this.UpdateCharacterCloth((ClothesSelection_PartsSequence)twinPart);
						}
					}
					UpdateDesc();
                    inputText = string.Empty;
                    UpdateInput();
                }
            }
            else if (Event.current.keyCode == KeyCode.Delete)
            {
				// Delete sets the part, and its twin unless Shift is held, to "none" in one step.
				// It has no effect in the category state.
				if (state == ClothesSelection_State.SELECTING_CLOTHES)
                {
					int idxGender = VARIANT_GENDERS[currentClass][currentVariation] == "M" ? 0 : 1;
					currentImage = -1;
					this.Clothes[currentClass][currentVariation][currentLevel][currentSelection] = "none";
					SaveClothInfo(currentClass, currentVariation, currentLevel, currentSelection);
					UpdateCharacterCloth((ClothesSelection_PartsSequence)currentSelection);

					if (!Input.GetKey(KeyCode.LeftShift) && !Input.GetKey(KeyCode.RightShift))
					{
						// get twin part
						int twinPart = GetTwinPart(currentSelection);
						if (twinPart != -1)
						{
							this.Clothes[currentClass][currentVariation][currentLevel][twinPart] = "none";
							SaveClothInfo(currentClass, currentVariation, currentLevel, twinPart);
							this.UpdateCharacterCloth((ClothesSelection_PartsSequence)twinPart);
						}
					}
					UpdateDesc();
                    inputText = string.Empty;
                    UpdateInput();
                }
			}
            else if (Event.current.keyCode == KeyCode.LeftArrow)
            {
                // Selection moves through one ring of 19 labels: the three categories followed by
                // the sixteen parts. Stepping off either end of one group enters the far end of
                // the other.
                currentSelection--;
                // Left from the first category goes to the last part (HIPS), and its current image
                // index is looked up before the state changes.
                if (state == ClothesSelection_State.SELECTING_CATEGORY && currentSelection == -1)
                {
                    currentSelection = NUM_PARTS - 1;
                    {
                        int idxGender = VARIANT_GENDERS[currentClass][currentVariation] == "M" ? 0 : 1;
                        List<string> lst = this.PartImages[currentSelection, idxGender];
                        currentImage = lst.IndexOf(this.Clothes[currentClass][currentVariation][currentLevel][currentSelection]);
                    }
                    state = ClothesSelection_State.SELECTING_CLOTHES;
                }
                else if (state == ClothesSelection_State.SELECTING_CLOTHES && currentSelection == -1)
                {
                    // Left from the first part goes back to the last category (Level).
                    currentSelection = NUM_CATEGORIES-1;
                    state = ClothesSelection_State.SELECTING_CATEGORY;
                }
                else if (state == ClothesSelection_State.SELECTING_CLOTHES)
                {
                    // Moving between parts re-derives currentImage from the stored name so that Up
                    // and Down continue from what is shown.
                    int idxGender = VARIANT_GENDERS[currentClass][currentVariation] == "M" ? 0 : 1;
                    List<string> lst = this.PartImages[currentSelection, idxGender];
                    currentImage = lst.IndexOf(this.Clothes[currentClass][currentVariation][currentLevel][currentSelection]);
                }
                UpdateGUI();
                UpdateDesc();
                inputText = string.Empty;
                UpdateInput();
            }
            else if (Event.current.keyCode == KeyCode.RightArrow)
            {
                // Right from the last category enters the first part (HEAD), and right from the
                // last part returns to the first category.
                currentSelection++;
                if (state == ClothesSelection_State.SELECTING_CATEGORY && currentSelection == NUM_CATEGORIES)
                {
                    currentSelection = 0;
                    {
                        int idxGender = VARIANT_GENDERS[currentClass][currentVariation] == "M" ? 0 : 1;
                        List<string> lst = this.PartImages[currentSelection, idxGender];
                        currentImage = lst.IndexOf(this.Clothes[currentClass][currentVariation][currentLevel][currentSelection]);
                    }
                    state = ClothesSelection_State.SELECTING_CLOTHES;

                }
                else if (state == ClothesSelection_State.SELECTING_CLOTHES && currentSelection == NUM_PARTS)
                {
                    currentSelection = 0;
                    state = ClothesSelection_State.SELECTING_CATEGORY;
                }
                else if (state == ClothesSelection_State.SELECTING_CLOTHES)
                {
                    int idxGender = VARIANT_GENDERS[currentClass][currentVariation] == "M" ? 0 : 1;
                    List<string> lst = this.PartImages[currentSelection, idxGender];
                    currentImage = lst.IndexOf(this.Clothes[currentClass][currentVariation][currentLevel][currentSelection]);
                }
                UpdateGUI();
                UpdateDesc();
                inputText = string.Empty;
                UpdateInput();
            }
            else if(Event.current.keyCode == KeyCode.Space)
            {
                // Turning the preview off puts both active skeletons back on the first animation,
                // which is the same idle clip in the male and female lists.
                isAnimating = !isAnimating;
                if (isAnimating)
                {
                    // Zero time and index make Update advance on the very next frame, playing
                    // index 1 first.
                    currentTimeAnim = 0;
                    currentAnim = 0;
                }
                else
                {
                    string gender = VARIANT_GENDERS[currentClass][currentVariation];
                    PlayerSkeletonController skeleton1 = (gender == "M" ? SkeletonMale1 : SkeletonFemale1);
                    PlayerSkeletonController skeleton2 = (gender == "M" ? SkeletonMale2 : SkeletonFemale2);
                    skeleton1.SetAnimation(animationsMale[0], true, 0.25f);
                    skeleton2.SetAnimation(animationsMale[0], true, 0.25f);
                }
            }
            else if(Input.GetKey(KeyCode.I) && Event.current.keyCode == KeyCode.C)
            {
                CopyCurrentConfig();
            }
            else if (Input.GetKey(KeyCode.I) && Event.current.keyCode == KeyCode.V)
            {
                PasteCurrentConfig();
            }
            else if (Input.GetKey(KeyCode.I) && Event.current.keyCode == KeyCode.O)
            {
                LoadFromFile();
            }
            else if (Input.GetKey(KeyCode.I) && Event.current.keyCode == KeyCode.S)
            {
                SaveToFile();
            }
            else if (Input.GetKey(KeyCode.I) && Event.current.keyCode == KeyCode.E)
            {
                ExportAtlases();
            }
            else if (Input.GetKey(KeyCode.I) && Event.current.keyCode == KeyCode.H)
            {
                // The hair flag is toggled for the current outfit, saved, and applied to the
                // visible skeleton.
                ShowHair[currentClass][currentVariation][currentLevel] = !ShowHair[currentClass][currentVariation][currentLevel];
                SaveHairInfo(currentClass, currentVariation, currentLevel);
                UpdateHair();
            }
            else if (IsValidKeyForName(Event.current.keyCode))
            {
                // Typing is accepted only while a part is selected. The text is a file name prefix
                // used by Return.
                if (state == ClothesSelection_State.SELECTING_CLOTHES)
                {
                    // Shift+8 produces "_"; A-Z give their lowercase letter ("a" for KeyCode.A);
                    // Alpha0-Alpha9 give their digit, e.g. Alpha3 gives "3"; Underscore and Minus
                    // both give "_".
                    inputText += ((Event.current.keyCode == KeyCode.Alpha8 && (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))) ? "_" : ((Event.current.keyCode >= KeyCode.A && Event.current.keyCode <= KeyCode.Z) ? Event.current.keyCode.ToString().ToLower() : (Event.current.keyCode >= KeyCode.Alpha0 && Event.current.keyCode <= KeyCode.Alpha9) ? ((int)Event.current.keyCode - (int)KeyCode.Alpha0).ToString() : "_"));
                    UpdateInput();
                }
            }
            else if (Event.current.keyCode == KeyCode.Backspace)
            {
                // Backspace removes the last typed character and does nothing when the text is
                // empty.
                if (state == ClothesSelection_State.SELECTING_CLOTHES && inputText.Length > 0)
                {
                    inputText = this.inputText.Substring(0, this.inputText.Length - 1);
                    UpdateInput();
                }
            }
            else if (Event.current.keyCode == KeyCode.Return)
            {
                // Return selects the first image of the current part, in directory order, whose
                // name starts with the typed text; if none matches, nothing changes and the text
                // stays for editing.
                if (state == ClothesSelection_State.SELECTING_CLOTHES && inputText != string.Empty)
                {
                    int idxGender = VARIANT_GENDERS[currentClass][currentVariation] == "M" ? 0 : 1;
                    List<string> lst = this.PartImages[currentSelection, idxGender];
                    // The prefix test is case-sensitive, and the typed text is always lowercase,
                    // so only lowercase file names can match.
                    string found = lst.Find(name => name.StartsWith(inputText));
                    if (found != null)
                    {
                        currentImage = lst.IndexOf(found);
                        this.Clothes[currentClass][currentVariation][currentLevel][currentSelection] = this.PartImages[currentSelection, idxGender][currentImage];
                        SaveClothInfo(currentClass, currentVariation, currentLevel, currentSelection);
                        this.UpdateCharacterCloth((ClothesSelection_PartsSequence)currentSelection);

                        if (!Input.GetKey(KeyCode.LeftShift) && !Input.GetKey(KeyCode.RightShift))
                        {
                            // get twin part
                            int twinPart = GetTwinPart(currentSelection);
                            if (twinPart != -1)
                            {
                                // found is never null here, so currentImage is at least 0 and the
                                // twin always receives the image at the same index in its own
                                // list.
                                this.Clothes[currentClass][currentVariation][currentLevel][twinPart] = currentImage > -1 ? this.PartImages[twinPart, idxGender][currentImage] : "none";
                                SaveClothInfo(currentClass, currentVariation, currentLevel, twinPart);
                                this.UpdateCharacterCloth((ClothesSelection_PartsSequence)twinPart);
                            }
                        }
                        inputText = string.Empty;
                        UpdateInput();
                        UpdateDesc();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Accepts A-Z, the top-row digits, Underscore and Minus; all other keys, including keypad
    /// digits, are not typed.
    /// </summary>
    private bool IsValidKeyForName(KeyCode code)
    {
        return (code == KeyCode.A || code == KeyCode.B || code == KeyCode.C || code == KeyCode.D || code == KeyCode.E
            || code == KeyCode.F || code == KeyCode.G || code == KeyCode.H || code == KeyCode.I || code == KeyCode.J
            || code == KeyCode.K || code == KeyCode.L || code == KeyCode.M || code == KeyCode.N || code == KeyCode.O
            || code == KeyCode.P || code == KeyCode.Q || code == KeyCode.R || code == KeyCode.S || code == KeyCode.T
            || code == KeyCode.U || code == KeyCode.V || code == KeyCode.W || code == KeyCode.X || code == KeyCode.Y
            || code == KeyCode.Z || code == KeyCode.Alpha0 || code == KeyCode.Alpha1 || code == KeyCode.Alpha2 || code == KeyCode.Alpha3
            || code == KeyCode.Alpha4 || code == KeyCode.Alpha5 || code == KeyCode.Alpha6 || code == KeyCode.Alpha7 || code == KeyCode.Alpha8
            || code == KeyCode.Alpha9 || code == KeyCode.Underscore || code == KeyCode.Minus);
    }

    /// <summary>
    /// Copies the current outfit's part names and hair flag into the clipboard for the variation's
    /// gender.
    /// </summary>
    private void CopyCurrentConfig()
    {
        string gender = VARIANT_GENDERS[currentClass][currentVariation];
        // The local variable refers to the field array itself, so writing through it fills the
        // gender's clipboard.
        string[] Clipboard = gender == "M" ? ClipboardClothesM : ClipboardClothesF;
        for (int i=0; i<NUM_PARTS; i++)
        {
            Clipboard[i] = this.Clothes[currentClass][currentVariation][currentLevel][i];
        }
        if (gender == "M")
        {
            ClipboardHairM = ShowHair[currentClass][currentVariation][currentLevel];
        }
        else
        {
            ClipboardHairF = ShowHair[currentClass][currentVariation][currentLevel];
        }
    }

    /// <summary>
    /// Overwrites the current outfit with the clipboard for the current gender and saves each part
    /// and the hair flag. It does nothing when that gender has never been copied.
    /// </summary>
    private void PasteCurrentConfig()
    {
        string gender = VARIANT_GENDERS[currentClass][currentVariation];
        string[] Clipboard = gender == "M" ? ClipboardClothesM : ClipboardClothesF;
        // Clipboard arrays start with all entries null, and a copy always fills entry 0 with a
        // name or "none", so a null entry 0 means nothing has been copied yet.
        if (Clipboard[0] == null)
        {
            return;
        }
        for (int i = 0; i < NUM_PARTS; i++)
        {
            this.Clothes[currentClass][currentVariation][currentLevel][i] = Clipboard[i];
            SaveClothInfo(currentClass, currentVariation, currentLevel, i);
        }
        if (gender == "M")
        {
            ShowHair[currentClass][currentVariation][currentLevel] = ClipboardHairM;
        }
        else
        {
            ShowHair[currentClass][currentVariation][currentLevel] = ClipboardHairF;
        }
        // Pasting replaces all parts, so the whole character is redrawn rather than just single
        // parts.
        SaveHairInfo(currentClass, currentVariation, currentLevel);
        UpdateCharacter();
        UpdateHair();
    }

    /// <summary>
    /// Indices are shown 1-based: variation 0 is displayed as "1" and level 0 as "Level 1".
    /// </summary>
    private void UpdateTitle()
    {
        TxtTitle[0].text = CLASS_ACRONIMS[currentClass];	
        TxtTitle[1].text = (currentVariation + 1).ToString();
        TxtTitle[2].text = "Level " + (currentLevel + 1);
    }

    private void UpdateDesc()
    {
        if (state == ClothesSelection_State.SELECTING_CATEGORY)
        {
            if (currentSelection == 0)
            {
                TxtInfo.text = CATEGORIES_NAMES[currentSelection] + ": " + CLASS_NAMES[currentClass];
            }
            else if (currentSelection == 1)
            {
                TxtInfo.text = CATEGORIES_NAMES[currentSelection] + ": \"" + VARIANT_NAMES[currentClass][currentVariation] + "\"";
            }
            else
            {
                TxtInfo.text = CATEGORIES_NAMES[currentSelection] + ": " + (currentLevel + 1);
            }
        }
        else if (state == ClothesSelection_State.SELECTING_CLOTHES)
        {
            TxtInfo.text = PART_NAMES[currentSelection] + ": " + this.Clothes[currentClass][currentVariation][currentLevel][currentSelection];
        }
    }

    /// <summary>
    /// Shows the typed search text; other methods write status messages such as "&lt;Saved&gt;" to
    /// the same label, and the next key press clears them.
    /// </summary>
    private void UpdateInput()
    {
        TxtInput.text = inputText;
    }

    /// <summary>
    /// Highlights the selected label in cyan within the active group and turns every label of the
    /// other group white, so exactly one label stands out.
    /// </summary>
    private void UpdateGUI()
    {
        if (state == ClothesSelection_State.SELECTING_CATEGORY)
        {
            foreach (tk2dTextMesh tm in TxtTitle)
            {
                if (tm == TxtTitle[currentSelection])
                {
                    tm.color = Color.cyan;
                }
                else
                {
                    tm.color = Color.white;
                }
            }
            foreach (tk2dTextMesh tm in TxtParts)
            {
                tm.color = Color.white;
            }
        }
        else if (state == ClothesSelection_State.SELECTING_CLOTHES)
        {
            foreach (tk2dTextMesh tm in TxtParts)
            {
                if (tm == TxtParts[currentSelection])
                {
                    tm.color = Color.cyan;
                }
                else
                {
                    tm.color = Color.white;
                }
            }
            foreach (tk2dTextMesh tm in TxtTitle)
            {
                tm.color = Color.white;
            }
        }
    }

    /// <summary>
    /// Shows the skeleton pair for the current gender, hides the other pair, and applies all
    /// sixteen part images with their offsets. Parts set to "none" are hidden; parts with no
    /// matching sprite are skipped.
    /// </summary>
    private void UpdateCharacter()
    {
        string gender = this.VARIANT_GENDERS[currentClass][currentVariation];
        // Any gender other than "M" or "F" would hide all four skeletons.
        SkeletonMale1.gameObject.SetActive(gender == "M");
        SkeletonMale2.gameObject.SetActive(gender == "M");
        SkeletonFemale1.gameObject.SetActive(gender == "F");
        SkeletonFemale2.gameObject.SetActive(gender == "F");
        // Despite their names, these are the first and second skeleton of whichever gender is
        // active; GetSpriteForPart takes right arm sprites from the second and all other parts
        // from the first.
        PlayerSkeletonController activeMale = (gender == "M") ? SkeletonMale1 : SkeletonFemale1;
        PlayerSkeletonController activeFemale = (gender == "M") ? SkeletonMale2 : SkeletonFemale2;
        List<string> list = this.Clothes[currentClass][currentVariation][currentLevel];
        for (int i = 0; i < NUM_PARTS; i++)
        {
            string str = list[i];
            tk2dBaseSprite sprite = GetSpriteForPart((ClothesSelection_PartsSequence)i, activeMale, activeFemale);
            if (sprite == null)
            {
                continue;
            }
            if (str == "none")
            {
                sprite.gameObject.SetActive(false);
            }
            else
            {
                sprite.gameObject.SetActive(true);
                // The base position is captured only the first time a part is shown for this
                // gender, so later offsets are applied from the sprite's authored position and not
                // from a position that has already been shifted.
                if (!this.ORIGINAL_POS_CACHED[i, gender == "M" ? 0 : 1])
                {
                    this.ORIGINAL_POS_CACHED[i, gender == "M" ? 0 : 1] = true;
                    this.ORIGINAL_POS[i, gender == "M" ? 0 : 1] = sprite.gameObject.transform.localPosition;
                }
                LoadImage(sprite, str);   // main method to reload the texture from disk

                // Update Offset based on info in PartOffsets
                int idxImage = PartImages[i, gender == "M" ? 0 : 1].IndexOf(str);
                if (idxImage >= 0)
                {
                    // x is added and y is subtracted, so a positive JSON y moves the sprite down.
                    // A name missing from PartImages, such as one from a loaded file, keeps the
                    // sprite at its last position.
                    Vector3 adapt = new Vector3(ORIGINAL_POS[i, gender == "M" ? 0 : 1].x + PartOffsets[i, gender == "M" ? 0 : 1][idxImage].x, ORIGINAL_POS[i, gender == "M" ? 0 : 1].y - PartOffsets[i, gender == "M" ? 0 : 1][idxImage].y, ORIGINAL_POS[i, gender == "M" ? 0 : 1].z);
                    sprite.gameObject.transform.localPosition = adapt;
                }
            }
        }
    }

    /// <summary>
    /// Only the first skeleton of the active gender has its hair shown or hidden; the second
    /// skeleton's hair is left unchanged.
    /// </summary>
    private void UpdateHair()
    {
        string gender = VARIANT_GENDERS[currentClass][currentVariation];
        PlayerSkeletonController skeleton1 = (gender == "M" ? SkeletonMale1 : SkeletonFemale1);
        skeleton1.SpriteHair.gameObject.SetActive(ShowHair[currentClass][currentVariation][currentLevel]);
    }

    /// <summary>
    /// Picks the clothing sprite for a part: right arm segments come from the second skeleton and
    /// every other part from the first. Values outside the enum return null, which callers treat as
    /// nothing to draw.
    /// </summary>
    private tk2dBaseSprite GetSpriteForPart(ClothesSelection_PartsSequence part, PlayerSkeletonController sk1, PlayerSkeletonController sk2)
    {
        if (part == ClothesSelection_PartsSequence.CHEST)
        {
            return sk1.SpriteChestCloth;
        }
        else if (part == ClothesSelection_PartsSequence.HEAD)
        {
            return sk1.SpriteHeadCloth;
        }
        else if (part == ClothesSelection_PartsSequence.HIPS)
        {
            return sk1.SpriteHipsCloth;
        }
        else if (part == ClothesSelection_PartsSequence.LA0)
        {
            return sk1.SpriteLeftArmCloth0;
        }
        else if (part == ClothesSelection_PartsSequence.LA1)
        {
            return sk1.SpriteLeftArmCloth1;
        }
        else if (part == ClothesSelection_PartsSequence.LA2)
        {
            return sk1.SpriteLeftArmCloth2;
        }
        else if (part == ClothesSelection_PartsSequence.LL0)
        {
            return sk1.SpriteLeftLegCloth0;
        }
        else if (part == ClothesSelection_PartsSequence.LL1)
        {
            return sk1.SpriteLeftLegCloth1;
        }
        else if (part == ClothesSelection_PartsSequence.LL2)
        {
            return sk1.SpriteLeftLegCloth2;
        }
        else if (part == ClothesSelection_PartsSequence.NECK)
        {
            return sk1.SpriteNeckCloth;
        }
        else if (part == ClothesSelection_PartsSequence.RA0)
        {
            return sk2.SpriteRightArmCloth0;
        }
        else if (part == ClothesSelection_PartsSequence.RA1)
        {
            return sk2.SpriteRightArmCloth1;
        }
        else if (part == ClothesSelection_PartsSequence.RA2)
        {
            return sk2.SpriteRightArmCloth2;
        }
        else if (part == ClothesSelection_PartsSequence.RL0)
        {
            return sk1.SpriteRightLegCloth0;
        }
        else if (part == ClothesSelection_PartsSequence.RL1)
        {
            return sk1.SpriteRightLegCloth1;
        }
        else if (part == ClothesSelection_PartsSequence.RL2)
        {
            return sk1.SpriteRightLegCloth2;
        }
        return null;
    }

    /// <summary>
    /// Single-part version of UpdateCharacter: it shows or hides one sprite, loads its texture and
    /// applies the cached base position plus the part's offset. It assumes the right gender's
    /// skeletons are already active.
    /// </summary>
    private void UpdateCharacterCloth(ClothesSelection_PartsSequence part)
    {
        string gender = this.VARIANT_GENDERS[currentClass][currentVariation];
        PlayerSkeletonController sk1 = (gender == "M") ? SkeletonMale1 : SkeletonFemale1;
        PlayerSkeletonController sk2 = (gender == "M") ? SkeletonMale2 : SkeletonFemale2;
        tk2dBaseSprite sprite = this.GetSpriteForPart(part, sk1, sk2);
        if (sprite == null)
        {
            return;
        }
        // The enum value is cast back to an index into the outfit's part list, relying on the enum
        // order.
        string val = this.Clothes[currentClass][currentVariation][currentLevel][(int)part];
        if (val == "none")
        {
            sprite.gameObject.SetActive(false);
        }
        else
        {
            sprite.gameObject.SetActive(true);
            // The cache is shared with UpdateCharacter, so whichever of the two shows a part first
            // records the base position.
            if (!this.ORIGINAL_POS_CACHED[(int)part, gender == "M" ? 0 : 1])
            {
                this.ORIGINAL_POS_CACHED[(int)part, gender == "M" ? 0 : 1] = true;
                this.ORIGINAL_POS[(int)part, gender == "M" ? 0 : 1] = sprite.gameObject.transform.localPosition;
            }
            LoadImage(sprite, val);

            // Update Offset based on info in PartOffsets
            int idxImage = PartImages[(int)part, gender == "M" ? 0 : 1].IndexOf(val);
            if (idxImage >= 0)
            {

                Vector3 adapt = new Vector3(ORIGINAL_POS[(int)part, gender == "M" ? 0 : 1].x + PartOffsets[(int)part, gender == "M" ? 0 : 1][idxImage].x, ORIGINAL_POS[(int)part, gender == "M" ? 0 : 1].y - PartOffsets[(int)part, gender == "M" ? 0 : 1][idxImage].y, ORIGINAL_POS[(int)part, gender == "M" ? 0 : 1].z);
                sprite.gameObject.transform.localPosition = adapt;
            }
        }

    }

    /// <summary>
    /// Reads a PNG from the image folder into a new texture and rebuilds the sprite from it,
    /// centred on the sprite's position. A name without the extension gets ".png" appended.
    /// </summary>
    private void LoadImage(tk2dBaseSprite sprite, string fileName)
    {
        if (fileName.EndsWith(".png") == false)
        {
            fileName += ".png";
        }

        // The 2x2 size is only a placeholder, because LoadImageIntoTexture resizes the texture to
        // the image that was loaded, once the file has been read.
        Texture2D texture = new Texture2D(2, 2, TextureFormat.ARGB32, false);
        WWW www = new WWW("file://" + path + "/" + fileName);
        // The loop spins until the read completes, so the call blocks the frame and each image is
        // fully loaded before it is used.
        while (!www.isDone) { }
        www.LoadImageIntoTexture(texture);
        Rect r = new Rect(0, 0, texture.width, texture.height);
        Vector2 p = new Vector2(texture.width / 2, texture.height / 2);

        // The component that turns the texture into a sprite is added the first time a sprite is
        // loaded and reused afterwards.
        tk2dSpriteFromTexture spriteFromTexture = sprite.gameObject.GetComponent<tk2dSpriteFromTexture> ();
        if (spriteFromTexture == null)
        {
            spriteFromTexture = sprite.gameObject.AddComponent<tk2dSpriteFromTexture>();
        }

        // Sprite sizing follows the scene's tk2d camera when one exists and falls back to the
        // default collection size otherwise.
        tk2dSpriteCollectionSize size = tk2dSpriteCollectionSize.Default();
        if (tk2dCamera.Instance != null)
        {
            size = tk2dSpriteCollectionSize.ForTk2dCamera(tk2dCamera.Instance);
        }

        spriteFromTexture.Create(size, texture, tk2dBaseSprite.Anchor.MiddleCenter);

    }
}
