/*
 * Holds one unit's data: descriptive text, stat seeds, level, men and battle counters.
 * UpdateStatus derives atk, def, mad and spd from the seeds and level, and Start runs it once.
 * SaveData keeps only id, level and men, and InitBySaveData writes those three back.
 */
using UnityEngine;
using Config;

public class Unit : MonoBehaviour
{
    public int id;

    public string unitName;
    public Sprite spriteImage;
    public UnitConfig.Type type;
    public string desc;
    public string skillName;
    public string skillDesc;

    public int cd;
    public int man;
    public int maxMan;

    public UnitConfig.AtkType atkType;
    public int atk;
    public int def;
    public int mad;
    public int spd;

    public float atkSeed;
    public float defSeed;
    public float madSeed;
    public float spdSeed;

    public int lv = 1;

    public bool isEnd = true;

    public int cdNow;
    public int dot;
    public int freeze;
    public int shield;

    private void Start()
    {
        UpdateStatus();

    }
    /// <summary>
    /// Level 1 gives seed × 10. Each further level adds seed × multiply, and reaching level 10, 25,
    /// 75 or any multiple of 50 multiplies the totals and the growth step by 1.5. For atkSeed 2,
    /// level 3 gives 20 + 2 + 2 = 24. Level 10 gives (20 + 9 × 2) × 1.5 = 57, and each level after
    /// that adds 3.
    /// </summary>
    public void UpdateStatus()
    {
        float multiply = 1f;
        float tmpAtk = atkSeed * 10f;
        float tmpDef = defSeed * 10f;
        float tmpMad = madSeed * 10f;
        float tmpSpd = spdSeed * 10f;
        for(int i = 1; i < lv; i++)
        {
            tmpAtk += atkSeed * multiply;
            tmpDef += defSeed * multiply;
            tmpMad += madSeed * multiply;
            tmpSpd += spdSeed * multiply;
            switch(i + 1)
            {
                case 10:
                case 25:
                case 75:
                    {
                        tmpAtk *= 1.5f;
                        tmpDef *= 1.5f;
                        tmpMad *= 1.5f;
                        tmpSpd *= 1.5f;
                        multiply *= 1.5f;
                    }
                    break;
                default:
                    {
                        if((i + 1) % 50 == 0)
                        {
                            tmpAtk *= 1.5f;
                            tmpDef *= 1.5f;
                            tmpMad *= 1.5f;
                            tmpSpd *= 1.5f;
                            multiply *= 1.5f;
                        }
                    }
                    break;
            }

        }

        // The casts truncate, so 57.9 becomes 57.
        atk = (int)tmpAtk;
        def = (int)tmpDef;
        mad = (int)tmpMad;
        spd = (int)tmpSpd;
    }

    public class SaveData
    {
        public int Id;
        public int Lv;
        public int Man;
    }

    public SaveData CreateSaveData()
    {
        return new SaveData
        {
            Id = this.id,
            Lv = this.lv,
            Man = this.man,
        };
    }

    public void InitBySaveData(SaveData savedata)
    {
        if(savedata == null)
        {
            Debug.LogWarning("unit存档为空");
            return;
        }
        // Stats are not recomputed here; atk, def, mad and spd follow the new lv only once
        // UpdateStatus runs again.
        this.id = savedata.Id;
        this.lv = savedata.Lv;
        this.man = savedata.Man;
    }

}
