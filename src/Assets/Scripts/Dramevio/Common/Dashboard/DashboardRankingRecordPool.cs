/*
 * Recycles leaderboard rows. GetRecord reuses an inactive row from _records or instantiates a copy
 * of the row prefab. ReturnRecords deactivates the returned rows, restores normal colours on
 * highlighted ones, parks them under the pool and adds them to the list for reuse.
 */
using System.Collections.Generic;
using UnityEngine;

public class DashboardRankingRecordPool : MonoBehaviour
{
    [SerializeField] private GameObject _userRecord;

    [SerializeField] private List<DashboardRankingRecord> _records;

    private const float RECORD_OFFSET = 20f;

    /// <summary>
    /// Row pitch is the prefab's height plus 20 units of spacing, e.g. a height of 100 gives 120.
    /// </summary>
    public float RecordHeight
    {
        get { return RECORD_OFFSET + _userRecord.GetComponent<RectTransform>().sizeDelta.y; }
    }

    public DashboardRankingRecord GetRecord()
    {
        DashboardRankingRecord result;

        if (_records.Count > 0)
        {
            // The first pooled row is taken out of the list and reactivated, so it is handed out
            // only once until it is returned.
            result = _records[0];
            _records.Remove(result);
            result.gameObject.SetActive(true);
            return result;
        }

        // A new instance starts without a parent and is not tracked by _records until
        // ReturnRecords receives it; the caller parents it.
        GameObject gameObject = Instantiate(_userRecord);
        DashboardRankingRecord component = gameObject.GetComponent<DashboardRankingRecord>();
        return component;
    }

    public void ReturnRecords(List<DashboardRankingRecord> returnedRecords)
    {
        foreach (DashboardRankingRecord returnedRecord in returnedRecords)
        {
            returnedRecord.gameObject.SetActive(false);
            
            if (returnedRecord.IsCurrentUserRecord)
            {
                // Only the highlighted row needs its colours reset, since the others already use
                // the normal background.
                returnedRecord.SetNormalBack();
            }

            _records.Add(returnedRecord);
            returnedRecord.transform.SetParent(transform);
        }
    }
}
