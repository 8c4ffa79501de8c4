/*
 * Holds the single game state shared across scenes: the chosen planet and stage, the current run's
 * budget, damage, time and fuel, and the badges earned. PlayStage resets the run and loads the
 * level, or the help scene first, and setting IsGameOn to true starts the clock. EndStage compares
 * the finished run with the saved bests for that planet and stage, awards badges and updates the
 * saved records. Badge totals are recomputed from the saved data by CalcBadgets against fixed
 * per-stage limit tables.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Not a MonoBehaviour, so any scene loading that needs a coroutine borrows the caller passed to
/// PlayStage.
/// </summary>
public class GameManager
{
    /// <summary>
    /// Stages on each planet are numbered from 1 to this value, and CalcBadgets scans exactly this
    /// range.
    /// </summary>
    public const int StagesPerPlanet = 8;

    /// <summary>
    /// Flag for an ad, raised by EndStage after some wins. PlayStage clears it only when the player
    /// replays the same stage or an earlier one.
    /// </summary>
    public bool ShowAd;

    public PLanetType Planet;

    private static GameManager _instance;

    private bool _isGameOn;

    /// <summary>
    /// The 1-based stage on the current planet. PlayStage overwrites it and PlayNextStage advances
    /// it by one.
    /// </summary>
    public int Stage = 1;

    public string TempSceneName = "menu";

    public bool CantHurt;

    public bool Completed;

    public int Budget;

    public int Damage;

    public int Time;

    public float Fuel;

    public int EarnedBadgets;

    /// <summary>
    /// Start of the timed run; GetRunningTime measures from this point.
    /// </summary>
    private DateTime _timestamp;

    public bool EarnedSuccessBadget;

    public bool EarnedTimeBadget;

    public bool EarnedBudgetBadget;

    public bool EarnedDamageBadget;

    public GameDataModel SavedData;

    /// <summary>
    /// Private so that Instance is the only way in. Saved data is loaded first because CalcBadgets
    /// reads it.
    /// </summary>
    private GameManager()
    {
        this.SavedData = GameDataModel.Load();

        this.CalcBadgets();
    }

    public enum PLanetType
    {
        Moon,
        Mars,
        Europa,
        Titan,
    }

    /// <summary>
    /// PlayStage refills Fuel to this value. The field is static and writable, so a change applies
    /// to the next stage started.
    /// </summary>
    public static float MaxFuel = 50f;

    /// <summary>
    /// Created on first access; every caller then shares that one object and its saved data.
    /// </summary>
    public static GameManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new GameManager();
            }

            return _instance;
        }
    }

    public bool IsGameOn
    {
        get
        {
            return this._isGameOn;
        }

        // Only a change from false to true restarts the clock. Setting it to true while it is
        // already on, or setting it to false, leaves the timestamp alone.
        set
        {
            if (this._isGameOn != value)
            {
                this._isGameOn = value;
                if (this._isGameOn)
                {
                    this._timestamp = DateTime.Now;
                }
            }
        }
    }

    /// <summary>
    /// Set by CalcBadgets. EndStage reads it before and after its changes to get EarnedBadgets.
    /// </summary>
    public int TotalBadgets { get; set; }

    public void PlayStage(int stage, MonoBehaviour sender)
    {
        // Gravity is set from the planet before loading, so Planet must be chosen before this
        // call.
        Physics2D.gravity = new Vector2(0, this.GetGravity(this.Planet));

        // Replaying the same stage or an earlier one drops any pending ad, while moving forward
        // keeps it.
        if (stage <= this.Stage)
        {
            this.ShowAd = false;
        }

        this.Stage = stage;
        this.Completed = false;
        this.Budget = 0;
        this.Damage = 0;
        this.Fuel = MaxFuel;
        this.EarnedBadgets = 0;
        this.EarnedBudgetBadget = false;
        this.EarnedDamageBadget = false;
        this.EarnedSuccessBadget = false;
        this.EarnedTimeBadget = false;
        // Clearing every per-run value and badge flag here keeps results from a previous run out
        // of the next one.
        this._timestamp = DateTime.Now;
        this.CalcBadgets();
        // On first play the help scene is loaded instead, and this call does not load the level.
        if (this.SavedData.IsHelpShown)
        {
            // The coroutine runs on the sender's MonoBehaviour because this class cannot start one
            // itself.
            sender.StartCoroutine(this.DoPlayStage());
        }
        else
        {
            SceneManager.LoadScene("HelpScene");
        }
    }

    public void ResetTimeStamp()
    {
        this._timestamp = DateTime.Now;
    }

    private IEnumerator DoPlayStage()
    {
        if (MenuMusicHandler.Instance != null)
        {
            MenuMusicHandler.Instance.StopMusic();
        }

        var loadScene = SceneManager.LoadSceneAsync("ScenePolygon");
        loadScene.allowSceneActivation = true;
        yield return loadScene;
    }

    /// <summary>
    /// Whole seconds since the timestamp, truncated, so 9.9 s reads as 9.
    /// </summary>
    public int GetRunningTime()
    {
        return (int)DateTime.Now.Subtract(this._timestamp).TotalSeconds;
    }

    public void EndStage(bool success)
    {
        // Random.value lies in [0, 1], so a successful run flags an ad about 70% of the time,
        // unless ads were removed or the run was Moon stage 1 or 2.
        var showAd = UnityEngine.Random.value;
        if (!this.SavedData.HasRemovedAds && showAd > 0.3f && success)
        {
            if (this.Stage > 2 || this.Planet != PLanetType.Moon)
            {
                this.ShowAd = true;
            }
        }

        this.Time = this.GetRunningTime();

        // The total is taken before the saved data changes, so its difference after CalcBadgets
        // gives the badges won in this run.
        var oldBadgets = this.TotalBadgets;

        if (success)
        {
            // Must be read before SetCompletedStage, or it would be false every time.
            this.EarnedSuccessBadget = !this.SavedData.IsStageCompleted(this.Planet, this.Stage);
            this.SavedData.SetCompletedStage(this.Planet, this.Stage, true);

            var oldBestTime = this.SavedData.GetBestTime(this.Planet, this.Stage);
            // Awarded only when this run is within the limit and no earlier record already was.
            // Example: with limit 18 and an old best of 20, a time of 17 earns it, but with an old
            // best of 15 it does not. The damage and budget badges below follow the same rule.
            this.EarnedTimeBadget = this.Time <= this.GetTimeLimit(this.Planet, this.Stage) && (!oldBestTime.HasValue || (oldBestTime.HasValue && oldBestTime.Value > this.GetTimeLimit(this.Planet, this.Stage)));

            // A best is saved when none exists or when it is strictly beaten; a tie keeps the old
            // record.
            if (!oldBestTime.HasValue || (oldBestTime.HasValue && this.Time < oldBestTime.Value))
            {
                this.SavedData.SetBestTime(this.Planet, this.Stage, this.Time);
            }

            var oldBestDamage = this.SavedData.GetBestDamage(this.Planet, this.Stage);
            this.EarnedDamageBadget = this.Damage <= this.GetDamageLimit(this.Planet, this.Stage) && (!oldBestDamage.HasValue || (oldBestDamage.HasValue && oldBestDamage.Value > this.GetDamageLimit(this.Planet, this.Stage)));

            if (!oldBestDamage.HasValue || (oldBestDamage.HasValue && this.Damage < oldBestDamage.Value))
            {
                this.SavedData.SetBestDamage(this.Planet, this.Stage, this.Damage);
            }

            var oldBestBudget = this.SavedData.GetBestBudget(this.Planet, this.Stage);
            this.EarnedBudgetBadget = this.Budget <= this.GetBudgetLimit(this.Planet, this.Stage) && (!oldBestBudget.HasValue || (oldBestBudget.HasValue && oldBestBudget.Value > this.GetBudgetLimit(this.Planet, this.Stage)));

            if (!oldBestBudget.HasValue || (oldBestBudget.HasValue && this.Budget < oldBestBudget.Value))
            {
                this.SavedData.SetBestBudget(this.Planet, this.Stage, this.Budget);
            }

            Debug.Log(oldBestTime);
            Debug.Log(oldBestDamage);
            Debug.Log(oldBestBudget);
        }

        this.CalcBadgets();
        // Counts every badge gained through the saved-data changes above, including the completion
        // badge. The four Earned flags are separate and are computed only on success.
        this.EarnedBadgets = this.TotalBadgets - oldBadgets;
        this.Completed = success;

        // The play flag is cleared last. The clock is not stopped, but Time already holds the
        // run's length.
        this.IsGameOn = false;
    }

    /// <summary>
    /// Stores the total in TotalBadgets rather than returning it. The loop relies on PLanetType
    /// values being consecutive from 0.
    /// </summary>
    public void CalcBadgets()
    {
        var result = 0;
        // The sum runs over every planet, Moon through Titan, then adds the purchased coins.
        for (var i = 0; i <= (int)PLanetType.Titan; i++)
        {
            var planet = (PLanetType)i;
            result += this.CalcBadgets(planet);
        }

        result += this.SavedData.AddedCoins;

        this.TotalBadgets = result;
    }

    /// <summary>
    /// Gives up to four badges per stage: one for completion, and one each for a saved best time,
    /// damage and budget at or below its limit. With 8 stages, a planet yields at most 32.
    /// </summary>
    public int CalcBadgets(PLanetType planet)
    {
        var result = 0;
        for (var i = 1; i <= StagesPerPlanet; i++)
        {
            if (this.SavedData.IsStageCompleted(planet, i))
            {
                result++;
            }
            
            var bestTime = this.SavedData.GetBestTime(planet, i);
            // A stage with no saved best of this kind earns no badge for it.
            if (bestTime.HasValue)
            {
                if (bestTime.HasValue && bestTime.Value <= this.GetTimeLimit(planet, i))
                {
                    result++;
                }
            }

            var bestDamage = this.SavedData.GetBestDamage(planet, i);
            if (bestDamage.HasValue)
            {
                if (bestDamage.HasValue && bestDamage.Value <= this.GetDamageLimit(planet, i))
                {
                    result++;
                }
            }

            var bestBudget = this.SavedData.GetBestBudget(planet, i);
            if (bestBudget.HasValue)
            {
                if (bestBudget.HasValue && bestBudget.Value <= this.GetBudgetLimit(planet, i))
                {
                    result++;
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Because the new stage is higher than the current one, PlayStage keeps any ad flagged by the
    /// last EndStage.
    /// </summary>
    public void PlayNextStage(MonoBehaviour sender)
    {
        this.PlayStage(this.Stage + 1, sender);
    }

    public void RemoveAds()
    {
        this.SavedData.HasRemovedAds = true;
    }

    /// <summary>
    /// Each call adds 20 to the coins that CalcBadgets counts into TotalBadgets.
    /// </summary>
    public void AddCoins()
    {
        this.SavedData.AddedCoins = this.SavedData.AddedCoins + 20;
    }

    public void UnlockAllLevels()
    {
        this.SavedData.HasUnlockedLevels = true;
    }

    /// <summary>
    /// Highest build cost that still earns the budget badge. A stage outside 1 to 8, or an unlisted
    /// planet, gets 1000.
    /// </summary>
    public int GetBudgetLimit(PLanetType planet, int stage)
    {
        switch (planet)
        {
            case PLanetType.Moon:
                switch (stage)
                {
                    case 1:
                        return 500;
                    case 2:
                        return 500;
                    case 3:
                        return 700;
                    case 4:
                        return 600;
                    case 5:
                        return 540;
                    case 6:
                        return 1300;
                    case 7:
                        return 1600;
                    case 8:
                        return 1700;
                    default:
                        return 1000;
                }

            case PLanetType.Mars:
                switch (stage)
                {
                    case 1:
                        return 400;
                    case 2:
                        return 1300;
                    case 3:
                        return 540;
                    case 4:
                        return 1100;
                    case 5:
                        return 1000;
                    case 6:
                        return 1400;
                    case 7:
                        return 900;
                    case 8:
                        return 2000;
                    default:
                        return 1000;
                }

            case PLanetType.Europa:
                switch (stage)
                {
                    case 1:
                        return 1600;
                    case 2:
                        return 1600;
                    case 3:
                        return 1000;
                    case 4:
                        return 1300;
                    case 5:
                        return 1700;
                    case 6:
                        return 700;
                    case 7:
                        return 1200;
                    case 8:
                        return 1000;
                    default:
                        return 1000;
                }

            case PLanetType.Titan:
                switch (stage)
                {
                    case 1:
                        return 1800;
                    case 2:
                        return 2100;
                    case 3:
                        return 1200;
                    case 4:
                        return 4000;
                    case 5:
                        return 3000;
                    case 6:
                        return 3000;
                    case 7:
                        return 2100;
                    case 8:
                        return 5000;
                    default:
                        return 1000;
                }

            default:
                return 1000;
        }
    }

    /// <summary>
    /// Highest damage that still earns the damage badge; a limit of 0 means the stage must be
    /// finished without any damage. Stages outside the table get 0.
    /// </summary>
    public int GetDamageLimit(PLanetType planet, int stage)
    {
        switch (planet)
        {
            case PLanetType.Moon:
                switch (stage)
                {
                    case 1:
                        return 20;
                    case 2:
                        return 0;
                    case 3:
                        return 0;
                    case 4:
                        return 15;
                    case 5:
                        return 0;
                    case 6:
                        return 0;
                    case 7:
                        return 0;
                    case 8:
                        return 0;
                    default:
                        return 0;
                }

            case PLanetType.Mars:
                switch (stage)
                {
                    case 1:
                        return 0;
                    case 2:
                        return 0;
                    case 3:
                        return 0;
                    case 4:
                        return 0;
                    case 5:
                        return 0;
                    case 6:
                        return 0;
                    case 7:
                        return 0;
                    case 8:
                        return 0;
                    default:
                        return 0;
                }

            case PLanetType.Europa:
                switch (stage)
                {
                    case 1:
                        return 5;
                    case 2:
                        return 0;
                    case 3:
                        return 20;
                    case 4:
                        return 10;
                    case 5:
                        return 5;
                    case 6:
                        return 0;
                    case 7:
                        return 10;
                    case 8:
                        return 65;
                    default:
                        return 0;
                }

            case PLanetType.Titan:
                switch (stage)
                {
                    case 1:
                        return 70;
                    case 2:
                        return 5;
                    case 3:
                        return 70;
                    case 4:
                        return 15;
                    case 5:
                        return 0;
                    case 6:
                        return 20;
                    case 7:
                        return 60;
                    case 8:
                        return 50;
                    default:
                        return 0;
                }

            default:
                return 0;
        }
    }

    /// <summary>
    /// Longest time, in whole seconds, that still earns the time badge. Stages outside the table
    /// get 10 on the Moon and 0 elsewhere, and an unlisted planet gets 10.
    /// </summary>
    public int GetTimeLimit(PLanetType planet, int stage)
    {
        switch (planet)
        {
            case PLanetType.Moon:
                switch (stage)
                {
                    case 1:
                        return 9;
                    case 2:
                        return 18;
                    case 3:
                        return 17;
                    case 4:
                        return 16;
                    case 5:
                        return 17;
                    case 6:
                        return 20;
                    case 7:
                        return 28;
                    case 8:
                        return 28;
                    default:
                        return 10;
                }

            case PLanetType.Mars:
                switch (stage)
                {
                    case 1:
                        return 18;
                    case 2:
                        return 18;
                    case 3:
                        return 25;
                    case 4:
                        return 25;
                    case 5:
                        return 21;
                    case 6:
                        return 21;
                    case 7:
                        return 24;
                    case 8:
                        return 14;
                    default:
                        return 0;
                }

            case PLanetType.Europa:
                switch (stage)
                {
                    case 1:
                        return 26;
                    case 2:
                        return 20;
                    case 3:
                        return 25;
                    case 4:
                        return 32;
                    case 5:
                        return 45;
                    case 6:
                        return 24;
                    case 7:
                        return 27;
                    case 8:
                        return 95;
                    default:
                        return 0;
                }

            case PLanetType.Titan:
                switch (stage)
                {
                    case 1:
                        return 28;
                    case 2:
                        return 27;
                    case 3:
                        return 55;
                    case 4:
                        return 24;
                    case 5:
                        return 30;
                    case 6:
                        return 35;
                    case 7:
                        return 38;
                    case 8:
                        return 70;
                    default:
                        return 0;
                }

            default:
                return 10;
        }
    }

    /// <summary>
    /// Only Titan stages 1 to 8 get a nonzero value, 2; everything else returns 0.
    /// </summary>
    public int GetRocketLimit(PLanetType planet, int stage)
    {
        switch (planet)
        {
            case PLanetType.Moon:
                return 0;
            case PLanetType.Europa:
                return 0;
            case PLanetType.Mars:
                return 0;
            case PLanetType.Titan:
                switch (stage)
                {
                    case 1:
                        return 2;
                    case 2:
                        return 2;
                    case 3:
                        return 2;
                    case 4:
                        return 2;
                    case 5:
                        return 2;
                    case 6:
                        return 2;
                    case 7:
                        return 2;
                    case 8:
                        return 2;
                    default:
                        return 0;
                }
        }

        return 0;
    }

    /// <summary>
    /// Vertical 2D gravity applied by PlayStage, where a negative value pulls downward. Titan is
    /// strongest at -11 and Europa weakest at -4, and unlisted planets get -9.
    /// </summary>
    public float GetGravity(PLanetType planet)
    {
        switch (planet)
        {
            case PLanetType.Moon:
                return -6;
            case PLanetType.Mars:
                return -9;
            case PLanetType.Europa:
                return -4;
            case PLanetType.Titan:
                return -11;
            default:
                return -9;
        }
    }
}
