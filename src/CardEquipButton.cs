/*
 * Raises the static UnEquip event with this GameObject's name when Remove is called, but does
 * nothing before Initialize has supplied an EquipmentHandler or when the object is named
 * "Shotgun".
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public delegate void CardEquipButtonEvent(string slotEquipment);

public class CardEquipButton : MonoBehaviour
{
    public static event CardEquipButtonEvent UnEquip;

	private EquipmentHandler equipmentHandler;

    // initilize
    public void Initialize(EquipmentHandler equipmentHandler)
    {
		this.equipmentHandler = equipmentHandler;        
    }
    
	// remove selected button
    public void Remove()
    {
		print (this.name);
		
		if (this.equipmentHandler == null)
		{
			return;
		}

        if (this.name.Equals("Shotgun"))
        {
            return;            
        }
        else
        {
            if (UnEquip != null)
            {
                UnEquip(this.name);
            }
        }
    }
}
