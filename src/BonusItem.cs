/*
 * Immutable reward record of a type, an amount and an animation name; the private constructor
 * means items come only from the FreeGame and Multiplier factories, which fix the type.
 */
using System;
using UnityEngine;


public class BonusItem {

	private BonusItem(BonusType type,int amount,string animation){
		Type = type;
		Amount = amount;
		Animation = animation;
	}

	public BonusType Type {
		get;
		private set;
	}

	public int Amount {
		get;
		private set;
	}

	public string Animation {
		get;
		private set;
	}

	public static BonusItem FreeGame(int amount,string animation) {
		return new BonusItem (BonusType.FreeGame,amount,animation);
	}

	public static BonusItem Multiplier(int amount,string animation) {
		return new BonusItem (BonusType.Multiplier,amount,animation);
	}
}
