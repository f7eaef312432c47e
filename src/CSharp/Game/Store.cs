/*
 * Serializable store records: product names paired with icons or with model, animation, appearance
 * and body, stunt flags for each bike model, and coin amounts per figure.
 */
using System;
using UnityEngine;

[Serializable]
public class ProductIcon {
	public string		productName;
	public PseudoTexture	icon;
}

[Serializable]
public class ProductModel {
	public string		productName;
	public string		model;
	public string		animation;
	public EBikeAppearance	apparence;
	public EBikerBody	body;
}

[Serializable]
public class StuntsOnModel {
	public EBikeAppearance	Model;
	public bool Stunt360;
	public bool StuntLookBack;
	public bool StuntSuperMan;
	public bool StuntTailWhip;
	public bool StuntTurnDown;
}

[Serializable]
public class CoinsPerFigure {
	public string	figure;
	public int	coins;
}
