/*
 * Keeps no state of its own: every property and method goes straight to PlayerPrefs, so every
 * instance from Load sees the same values. Flags and counters are written through SetInt, which
 * saves at once; values for one stage use keys built by StageKey from the planet, the stage and a
 * field name. SaveStage turns a BuildingHandler's anchors, wheels, joints and rockets into
 * ';'-joined lists of strings, and LoadStage parses those lists back into data objects for the
 * caller to rebuild the design from.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Assets.Scripts;

/// <summary>
/// Saved progress and designs, read from and written to PlayerPrefs on each access. Stage keys
/// look like "Moon_3_bestTime".
/// </summary>
public class GameDataModel
{
    /// <summary>
    /// Joins the saved items of one list; the items themselves use ':' between their fields.
    /// </summary>
    private const char Separator = ';';

    /// <summary>
    /// The constructor is private, so Load is the way to get an instance.
    /// </summary>
    private GameDataModel()
    {
    }

    public static GameDataModel Load()
    {
        return new GameDataModel();
    }

    /// <summary>
    /// Flags are stored as 1 or 0; a key that was never written reads as 0, which means false.
    /// </summary>
    public bool IsHelpShown
    {
        get { return PlayerPrefs.GetInt("IsHelpShown", 0) == 1; }
        set { this.SetInt("IsHelpShown", value ? 1 : 0); }
    }

    public bool HasRemovedAds
    {
        get { return PlayerPrefs.GetInt("HasRemovedAds", 0) == 1; }
        set { this.SetInt("HasRemovedAds", value ? 1 : 0); }
    }

    public bool HasUnlockedLevels
    {
        get { return PlayerPrefs.GetInt("HasUnlockedLevels", 0) == 1; }
        set { this.SetInt("HasUnlockedLevels", value ? 1 : 0); }
    }

    public int AddedCoins
    {
        // The count is 0 until something is first written.
        get { return PlayerPrefs.GetInt("AddedCoins", 0); }
        set { this.SetInt("AddedCoins", value); }
    }

    public bool IsStageCompleted(GameManager.PLanetType planet, int stage)
    {
        return PlayerPrefs.GetInt(this.StageKey(planet, stage, "completed"), 0) == 1;
    }

    public void SetCompletedStage(GameManager.PLanetType planet, int stage, bool completed)
    {
        this.SetInt(this.StageKey(planet, stage, "completed"), completed ? 1 : 0);
    }

    /// <summary>
    /// Null means no best was ever saved for the stage, which is kept apart from a saved 0; the
    /// badge panel counts a badge only when a value exists.
    /// </summary>
    public int? GetBestTime(GameManager.PLanetType planet, int stage)
    {
        return this.GetNullableInt(this.StageKey(planet, stage, "bestTime"));
    }

    public void SetBestTime(GameManager.PLanetType planet, int stage, int time)
    {
        this.SetInt(this.StageKey(planet, stage, "bestTime"), time);
    }

    public int? GetBestDamage(GameManager.PLanetType planet, int stage)
    {
        return this.GetNullableInt(this.StageKey(planet, stage, "bestDamage"));
    }

    public void SetBestDamage(GameManager.PLanetType planet, int stage, int damage)
    {
        this.SetInt(this.StageKey(planet, stage, "bestDamage"), damage);
    }

    public int? GetBestBudget(GameManager.PLanetType planet, int stage)
    {
        return this.GetNullableInt(this.StageKey(planet, stage, "bestBudget"));
    }

    public void SetBestBudget(GameManager.PLanetType planet, int stage, int budget)
    {
        this.SetInt(this.StageKey(planet, stage, "bestBudget"), budget);
    }

    /// <summary>
    /// Stores the design: the anchors placed by the player (scene anchors are fixed and skipped),
    /// wheels, joints and rockets, each list as the items' ToString forms.
    /// </summary>
    public void SaveStage(BuildingHandler handler, int stage, GameManager.PLanetType planet)
    {
        // Each handler list is mapped to the ToString forms of its data objects; a joint is stored
        // by the names of its two end objects, which come back from LoadStage as AId and BId.
        var anchors = handler.Anchors.Select(a => a.GetComponent<Anchor>()).Where(a => !a.IsFixed).Select(a => new AnchorData(a).ToString());
        var wheels = handler.Wheels.Select(w => new WheelData(w.GetComponent<Wheel>()).ToString());
        var joints = handler.AllJoints.Select(j => new JointData { AId = j.a.name, BId = j.b.name, MaterialType = (int)j.JMaterial }.ToString());
        var rockets = handler.Rockets.Select(r => new RocketData(r.GetComponent<Rocket>()).ToString());

        PlayerPrefs.SetString(this.StageKey(planet, stage, "anchors"), string.Join(Separator.ToString(), anchors));
        PlayerPrefs.SetString(this.StageKey(planet, stage, "wheels"), string.Join(Separator.ToString(), wheels));
        PlayerPrefs.SetString(this.StageKey(planet, stage, "joints"), string.Join(Separator.ToString(), joints));
        PlayerPrefs.SetString(this.StageKey(planet, stage, "rockets"), string.Join(Separator.ToString(), rockets));
        // The four lists are written first and saved to disk once at the end.
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Reads back what SaveStage stored; every list is empty when nothing was saved. Floats are
    /// parsed with the current culture, as ToString wrote them.
    /// </summary>
    public void LoadStage(out List<AnchorData> anchors, out List<WheelData> wheels, out List<JointData> joints, out List<RocketData> rockets, int stage, GameManager.PLanetType planet)
    {
        // X and Y come from the first two fields and Name from the last, so any fields between
        // them are ignored: "1.5:2:a7" gives X 1.5, Y 2, Name "a7".
        anchors = this.GetItems(this.StageKey(planet, stage, "anchors"))
            .Select(f => new AnchorData { X = float.Parse(f[0]), Y = float.Parse(f[1]), Name = f[f.Length - 1] }).ToList();

        // IsMotored is true only when the third field is exactly "1".
        wheels = this.GetItems(this.StageKey(planet, stage, "wheels"))
            .Select(f => new WheelData { X = float.Parse(f[0]), Y = float.Parse(f[1]), IsMotored = f[2] == "1", Id = int.Parse(f[3]) }).ToList();

        joints = this.GetItems(this.StageKey(planet, stage, "joints"))
            .Select(f => new JointData { AId = f[0], BId = f[1], MaterialType = int.Parse(f[2]) }).ToList();

        rockets = this.GetItems(this.StageKey(planet, stage, "rockets"))
            .Select(f => new RocketData { X = float.Parse(f[0]), Y = float.Parse(f[1]), StartAngle = float.Parse(f[2]), Id = int.Parse(f[3]) }).ToList();
    }

    /// <summary>
    /// The saved items under key, each split into its ':' fields.
    /// </summary>
    private IEnumerable<string[]> GetItems(string key)
    {
        // A missing key reads as an empty string, which yields no items; RemoveEmptyEntries also
        // drops the empty pieces left by ";;".
        return PlayerPrefs.GetString(key, string.Empty)
            .Split(new[] { Separator }, StringSplitOptions.RemoveEmptyEntries)
            .Select(s => s.Split(':'));
    }

    private string StageKey(GameManager.PLanetType planet, int stage, string name)
    {
        return planet + "_" + stage + "_" + name;
    }

    private int? GetNullableInt(string key)
    {
        // Without the HasKey check, a stage never played would read as a best of 0.
        if (PlayerPrefs.HasKey(key))
        {
            return PlayerPrefs.GetInt(key);
        }

        return null;
    }

    private void SetInt(string key, int value)
    {
        // Every single write is flushed to disk at once.
        PlayerPrefs.SetInt(key, value);
        PlayerPrefs.Save();
    }
}
