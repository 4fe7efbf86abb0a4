/*
 * Holds stage definitions as a list of StageData, each with an ID, a play count, a goal type and a
 * grid of ints. The grid's rows come from Main.EDIT_STAGE_HEIGHT and its columns from
 * Main.EDIT_STAGE_WIDTH. BlockEffect and Position group cell coordinates into lists.
 */
using UnityEngine;
using System.Collections.Generic;

public class StageMaster
{
    public List<StageData> stageData = new List<StageData>();

    /// <summary>
    /// Scans the list in order and returns the first stage whose ID matches, or null if none does.
    /// </summary>
    public StageData GetStageDataByID(int _id)
    {
        foreach (StageData data in stageData)
        {
            if (data.stageID == _id)
            {
                return data;
            }
        }

        Logger.Log(_id + "番のステージがありませんでした");
        return null;
    }

    public class StageData
    {
        public int stageID;
        public int count;
        public int goalType;
        public int[][] map = new int[Main.EDIT_STAGE_HEIGHT][];

        /// <summary>
        /// This constructor leaves every map row null; only the ID constructor allocates the rows.
        /// </summary>
        public StageData() { }

        public StageData(int _stage_id)
        {
            stageID = _stage_id;
            for (int i = 0; i < map.Length; i++) { map[i] = new int[Main.EDIT_STAGE_WIDTH]; }
        }
    }

    public class BlockEffect
    {
        public int effectFlg = 0;
        public List<Position> tateYokoList = new List<Position>();
        public List<Position> tateList = new List<Position>();
        public List<Position> effectList = new List<Position>();
    }
}

public class Position
{
    public int x;
    public int y;
}
