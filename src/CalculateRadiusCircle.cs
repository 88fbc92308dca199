using System.Collections.Generic;
using UnityEngine;

// small modification to view 
[ExecuteInEditMode]
public class CalculateRadiusCircle : MonoBehaviour
{
    private List<GameObject> targets = new List<GameObject>();

    // work when start only
    [SerializeField]
    private float radius;
    // if count is less than 1, select all child
    [SerializeField]
    private int count;

    /// <summary>
    /// A count of 0 or less means all children. A larger count is capped at the child count, so
    /// count 8 with 5 children gives 5.
    /// </summary>
    public int TargetCount
    {
        get
        {
            if(count > 0)
            {
                return Mathf.Min(count, targets.Count);
            }

            return targets.Count;
        }
        set
        {
            count = value;
        }
    }

    // grab child gameobject
    void Start()
    {
        // Children are collected only once. Children added later are not laid out.
        for (int i = 0; i < this.transform.childCount; i++)
        {
            targets.Add(this.transform.GetChild(i).gameObject);
        }
        Calculate();
    }

    public void Calculate(int targetCount)
    {
        TargetCount = targetCount;
        Calculate();
    }

    // edit position target gameobject
    [ContextMenu("Execute")]
    public void Calculate()
    {
        int tagetCount = TargetCount;
        // just function..
        if (tagetCount > 0)
        {
            // setting true when object count is lowerBound than count
            for (int i = 0; i < targets.Count; i++)
            {
                // Children beyond the target count are hidden so only the placed ones show.
                targets[i].SetActive(i < tagetCount);
            }

            // rotation degree
            float rotationDegree = (360f / tagetCount);

            // rotation calc
            Quaternion calcRotation = Quaternion.AngleAxis(-360f / tagetCount, Vector3.forward);
            // Start Position
            Vector3 targetPosition = Vector3.up * radius;

            // repeat count and calc position
            for (int i = 0; i < tagetCount; i++)
            {
                targets[i].transform.localPosition = targetPosition;
                targets[i].transform.localScale = Vector3.one;
                // Each child's up axis points outward from the centre.
                targets[i].transform.localRotation = Quaternion.LookRotation(Vector3.forward, targetPosition);
                targetPosition = calcRotation * targetPosition;
            }

            // Turns the whole ring by half a step, for example -45 degrees with 4 targets. The
            // angle is set, not added, so repeated calls do not pile up.
            this.transform.localEulerAngles = new Vector3(0f, 0f, -rotationDegree * 0.5f);
        }
    }

    public GameObject GetTargetObject(int index)
    {
        // Returns null for an index past the children or for a child hidden by Calculate.
        if (targets.Count > index && targets[index].activeSelf)
        {
            return targets[index];
        }
        return null;
    }
}
