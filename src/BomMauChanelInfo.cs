/*
 * Holds one payment channel's id, names and item list; the constructor creates the list, and
 * AddBomMauItem recreates it if it was set to null, so adding never meets a null list.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class BomMauChanelInfo {
    public List<BomMauItemEntity> _bommauItems;

    public BomMauChanelInfo() 
    {
        _bommauItems = new List<BomMauItemEntity>();
    }

    public int ChanelId { get; set; }

    public string ChanelName { get; set; }

    public string DisplayName { get; set; }

	public List<BomMauItemEntity> BomMauItems {
		get {
			return _bommauItems;
		}
	}

	public void AddBomMauItem(BomMauItemEntity item) {
        if (_bommauItems == null) {
            _bommauItems = new List<BomMauItemEntity>();
        }
		_bommauItems.Add(item);
	}
	

}
