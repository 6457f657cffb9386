/*
 * Loads per-class cloth sprite names, hair-visibility flags and pixel offsets from two JSON text
 * resources into jagged arrays, once at Awake, and builds cloth sprite collections on demand.
 * Every table is indexed by class, then by an outer entry (the position in that class's JSON
 * array), then by an inner entry (the position in that element's "levels" list). The cloth and
 * offset tables add a fourth index, the part, from 0 to NUM_PARTS - 1. LEVEL_QUANT fixes the shape
 * of all these arrays, so JSON with fewer entries throws during loading. The accessors take their
 * indices in this same order.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class EvolutionManager : MonoBehaviour
{
    public const int NUM_CLASSES = 5;
    public const int NUM_PARTS = 16;

    /// <summary>
    /// JSON keys of the five classes, in class-index order.
    /// </summary>
    static string[] CLASS_ACRONIMS = { "gk", "def", "middef", "midoff", "str" };
    /// <summary>
    /// One row per class: the row's length is the number of outer entries, and each value is the
    /// number of inner entries under that entry. Example: row 0 gives 7 outer entries holding
    /// 1+2+3+3+3+3+1 = 16 slots.
    /// </summary>
    static int[][] LEVEL_QUANT = { 
        new int[] { 1, 2, 3, 3, 3, 3, 1 }, 
        new int[] { 1, 2, 3, 3, 3, 3, 2 }, 
        new int[] { 1, 2, 3, 3, 3, 3, 2 }, 
        new int[] { 1, 2, 3, 3, 3, 3, 2 }, 
        new int[] { 1, 2, 3, 3, 3, 3, 2, 1 } };
    /// <summary>
    /// One key per part, in part-index order; the 16 entries match NUM_PARTS.
    /// </summary>
    static string[] CLOTH_ACRONIMS = { "hec", "nec", "chc", "lac0", "lac1", "lac2", "rac0", "rac1", "rac2", "llc0", "llc1", "llc2", "rlc0", "rlc1", "rlc2", "hic" };
    /// <summary>
    /// Each row has the same length as the matching LEVEL_QUANT row; GetGenderForVariant reads the
    /// rows 1-based.
    /// </summary>
    static string[][] GENDERS = {
        new string[] { "M", "F", "M", "F", "M", "F", "M" },
        new string[] { "M", "F", "M", "M", "F", "M", "F" },
        new string[] { "M", "M", "F", "M", "F", "F", "M" },
        new string[] { "M", "F", "M", "M", "F", "M", "F" },
        new string[] { "M", "M", "F", "M", "F", "M", "F", "M" }
    };

    static int[] MALE_DEFAULT_VARIANT = { 3, 3, 4, 3, 4 };


    List<string>[][][] Clothes;
    List<Vector3>[][][] Offsets;
    bool[][][] ShowHair;

    /// <summary>
    /// Null slots are filled by GetCollectionData and cleared again by UnloadCache.
    /// </summary>
    tk2dSpriteCollectionData[][][] CollectionCache;

    #region Singleton
    private static object _lock = new object();
    private static bool applicationIsQuitting = false;
    private static EvolutionManager _instance = null;
    public static EvolutionManager Instance
    {
        get
        {
            if (applicationIsQuitting)
            {
                Debug.LogWarning("[Singleton] Instance '" + typeof(EvolutionManager) +
                    "' already destroyed on application quit." +
                    " Won't create again - returning null.");
                return null;
            }

            lock (_lock)
            {
                if (_instance == null)
                {
                    // A component already placed in the scene is reused; a new one is created only
                    // when none is found.
                    _instance = (EvolutionManager)FindObjectOfType(typeof(EvolutionManager));

                    if (FindObjectsOfType(typeof(EvolutionManager)).Length > 1)
                    {
                        Debug.LogError("[ClothManager] Something went really wrong " +
                            " - there should never be more than 1 singleton!" +
                            " Reopenning the scene might fix it.");
                        return _instance;
                    }

                    if (_instance == null)
                    {
                        GameObject singleton = new GameObject();
                        // AddComponent runs Awake immediately, which sets _instance and loads all
                        // data before this assignment completes.
                        _instance = singleton.AddComponent<EvolutionManager>();
                        singleton.name = "(singleton) " + typeof(EvolutionManager).ToString();

                        DontDestroyOnLoad(singleton);
                    }
                }

                return _instance;
            }
        }
    }
    #endregion

    void Awake()
    {
        // A later duplicate returns before loading, so its own tables stay null.
        if (_instance != null && _instance != this)
            return;
        else
            _instance = this;

        InitCache();
        LoadData();
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {        
    }

    public static GenderType GetGenderForVariant(PitchPosition playerClass, int playerVariant)
    {
        string[] array = GENDERS[(int)playerClass];
        // playerVariant is 1-based. Example: class index 1 with variant 3 reads "M" and returns
        // Male; variant 8 exceeds the 7 entries and returns Unknown; 0 or less indexes below the
        // array.
        if (playerVariant - 1 >= array.Length)
            return GenderType.Unknown;
        return array[playerVariant - 1] == "M" ? GenderType.Male : GenderType.Female;
    }

    public static int GetMaleDefaultVariant(PitchPosition playerClass)
    {
        return MALE_DEFAULT_VARIANT[(int)playerClass];
    }

    void InitCache()
    {
        CollectionCache = new tk2dSpriteCollectionData[NUM_CLASSES][][];
        for (int i = 0; i < NUM_CLASSES; ++i)
        {
            // Allocates empty slots in the LEVEL_QUANT shape; nothing is loaded until
            // GetCollectionData requests it.
            CollectionCache[i] = new tk2dSpriteCollectionData[LEVEL_QUANT[i].Length][];
            for (int j = 0; j < LEVEL_QUANT[i].Length; ++j)
            {
                CollectionCache[i][j] = new tk2dSpriteCollectionData[LEVEL_QUANT[i][j]];
            }
        }
    }

    void LoadData()
    {
        //Load clothes
        string jsonFromFile = (Resources.Load("DefaultJsonFiles/evolution_clothes") as TextAsset).text;

        Hashtable json = MiniJSON.JsonDecode(jsonFromFile) as Hashtable;

        Clothes = new List<string>[NUM_CLASSES][][];
        ShowHair = new bool[NUM_CLASSES][][];

        for (int i = 0; i < NUM_CLASSES; ++i)
        {
            ArrayList _class = (ArrayList)json[CLASS_ACRONIMS[i]];

            Clothes[i] = new List<string>[LEVEL_QUANT[i].Length][];
            ShowHair[i] = new bool[LEVEL_QUANT[i].Length][];

            for (int l = 0; l < LEVEL_QUANT[i].Length; ++l)
            {
                Hashtable _level = (Hashtable)_class[l];
                ArrayList _variant = (ArrayList)_level["levels"];

                Clothes[i][l] = new List<string>[LEVEL_QUANT[i][l]];
                ShowHair[i][l] = new bool[LEVEL_QUANT[i][l]];

                for (int v = 0; v < LEVEL_QUANT[i][l]; ++v)
                {
                    Hashtable _clothPart = (Hashtable)_variant[v];

                    Clothes[i][l][v] = new System.Collections.Generic.List<string>();
                    for (int c = 0; c < NUM_PARTS; ++c)
                    {
                        // A missing key adds null, and the offset pass below then calls ToLower on
                        // that null.
                        Clothes[i][l][v].Add((string)_clothPart[CLOTH_ACRONIMS[c]]);
                    }

                    // The unboxing cast throws if "showhair" is absent or is not a boolean.
                    ShowHair[i][l][v] = (bool)_clothPart["showhair"];
                }
            }
        }

        //Load offsets
        string jsonFromFile1 = (Resources.Load("DefaultJsonFiles/clothes_offset") as TextAsset).text;

        ArrayList json1 = MiniJSON.JsonDecode(jsonFromFile1) as ArrayList;
        // The offsets file is a JSON array whose first element holds all the offset data.
        Hashtable _offsetsJson = json1[0] as Hashtable;

        Offsets = new List<Vector3>[NUM_CLASSES][][];

        for (int i = 0; i < NUM_CLASSES; ++i)
        {
            Offsets[i] = new List<Vector3>[LEVEL_QUANT[i].Length][];

            for (int l = 0; l < LEVEL_QUANT[i].Length; ++l)
            {
                Offsets[i][l] = new List<Vector3>[LEVEL_QUANT[i][l]];

                for (int v = 0; v < LEVEL_QUANT[i][l]; ++v)
                {
                    Offsets[i][l][v] = new System.Collections.Generic.List<Vector3>();

                    for (int p = 0; p < NUM_PARTS; ++p)
                    {
                        // A part named "none" in any letter case gets a zero offset, so each list
                        // stays aligned with the part index.
                        if (Clothes[i][l][v][p].ToLower() != "none")
                        {
                            // The name must split on '_' and '.' into at least four pieces, the
                            // fourth being a 1-based number. Example: "a_b_c_2.png" looks up cloth
                            // "a", part "b", key "c" and entry 1.
                            string[] splittedCloth = Clothes[i][l][v][p].Split(new char[] { '_', '.' });
                            string cloth = splittedCloth[0];
                            string part = splittedCloth[1];
                            string jointOrWrist = splittedCloth[2];
                            int clothIndex = int.Parse(splittedCloth[3]) - 1;

                            Hashtable _case = _offsetsJson[cloth] as Hashtable;
                            Hashtable _optional = _case[part] as Hashtable;
                            ArrayList _values = _optional[jointOrWrist] as ArrayList;
                            Hashtable _specificCloth = _values[clothIndex] as Hashtable;

                            Vector3 offset = new Vector3(float.Parse(_specificCloth["x"].ToString()), float.Parse(_specificCloth["y"].ToString()), 0);
                            // Converts pixels to world units. Example: x = 32 at 100 pixels per
                            // meter gives 0.32. tk2dCamera.Instance must already exist when Awake
                            // runs.
                            offset /= tk2dCamera.Instance.CameraSettings.orthographicPixelsPerMeter;

                            Offsets[i][l][v].Add(offset);
                        }
                        else
                        {
                            Offsets[i][l][v].Add(Vector3.zero);
                        }
                    }
                }
            }
        }
    }

    public tk2dSpriteCollectionData GetCollectionData(int classIndex, int variantIndex, int levelIndex)
    {
        // The texture and the text asset share one resource path; for example, indices 2, 0, 1
        // load "Clothes/cloth_2_0_1". The collection is built once and reused until UnloadCache.
        if (CollectionCache[classIndex][variantIndex][levelIndex] == null)
        {
            Texture2D texture = Resources.Load<Texture2D>("Clothes/cloth_" + classIndex + "_" + variantIndex + "_" + levelIndex);
            TextAsset plist = Resources.Load<TextAsset>("Clothes/cloth_" + classIndex + "_" + variantIndex + "_" + levelIndex);

            CollectionCache[classIndex][variantIndex][levelIndex]= tk2dSpriteCollectionData.CreateFromTexturePacker(tk2dSpriteCollectionSize.ForTk2dCamera(tk2dCamera.Instance), plist.ToString(), texture);
        }

        return CollectionCache[classIndex][variantIndex][levelIndex];
    }

    public void UnloadCache()
    {
        for (int i = 0; i < CollectionCache.Length; ++i)
        {
            for (int j = 0; j < CollectionCache[i].Length; ++j)
            {
                for (int k = 0; k < CollectionCache[i][j].Length; ++k)
                {
                    if (CollectionCache[i][j][k] != null)
                    {
                        CollectionCache[i][j][k].UnloadTextures();
                        CollectionCache[i][j][k].ResetPlatformData();
                        if (CollectionCache[i][j][k].gameObject != null)
                        {
                            DestroyImmediate(CollectionCache[i][j][k].gameObject);
                        }
                    }
                    // Every slot is set to null, so the next GetCollectionData rebuilds it from
                    // resources.
                    CollectionCache[i][j][k] = null;
                }
            }
        }
    }

    public string GetClothSpriteName(int classIndex, int variantIndex, int levelIndex, int partIndex)
    {
        return Clothes[classIndex][variantIndex][levelIndex][partIndex];
    }

    public bool GetIsHairVisible(int classIndex, int variantIndex, int levelIndex)
    {
        return ShowHair[classIndex][variantIndex][levelIndex];
    }

    public Vector3 GetClothOffset(int classIndex, int variantIndex, int levelIndex, int partIndex)
    {
        return Offsets[classIndex][variantIndex][levelIndex][partIndex];
    }
}
