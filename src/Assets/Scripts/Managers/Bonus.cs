using UnityEngine;

// The bonuses a broken prop leaves on the floor: money and medkits.
public class Bonus {
	
	public enum BonusTypes
	{
		Money,
		MedKit
	}
	
	public class BonusObject
	{
		public BonusTypes type;
		public GameObject bonusObj;
		
		public BonusObject(BonusTypes _type, GameObject _bonusObj)
		{
			type = _type;
			bonusObj = _bonusObj;
		}
	}
}
