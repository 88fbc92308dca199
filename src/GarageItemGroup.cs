/*
 * Fills one row of GarageItem slots from the car table, sorted by id. Row index and slot position
 * together pick the car, and slots past the end of the list are hidden. The sorted list is built
 * on the first UpdateData and reused after that.
 */
using static DorroRa.Config.Game;
using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine;

public class GarageItemGroup : MonoBehaviour 
{
    public const int GARAGE_LINE_COUNT = 3;

    [SerializeField]
    private GarageItem[] items = null;

    private List<CarTable.Car> carList = new List<CarTable.Car>();

    public void Init(Action<int> _onSelected, GarageItem.InstTransport _instTransport)
    {
        for(int i = 0; i < items.Length; i++)
        {
            items[i].Init(_onSelected, _instTransport);
        }
    }

    public void UpdateData(int _index, int _selectedTransportID)
    {
        // If the table yields no cars, the list stays empty and the sort is tried again on the
        // next call.
        if(carList.Count == 0)
        {
            carList = CarTable.list.OrderBy(c => c.id).ToList();
        }

        for(int i = 0; i < items.Length; i++)
        {
            // The stride is GARAGE_LINE_COUNT, not items.Length. For row 2, slot 1, the index is
            // 2*3+1 = 7.
            var currentIdx = (_index * GARAGE_LINE_COUNT) + i;

            if(currentIdx < carList.Count)
            {
                items[i].gameObject.SetActive(true);
                items[i].UpdateData(carList[currentIdx].id, carList[currentIdx].id == _selectedTransportID);
            }
            else
            {
                items[i].gameObject.SetActive(false);
            }
        }
    }
    
}
