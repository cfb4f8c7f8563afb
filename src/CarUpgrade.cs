/*
 * Holds one integer per car upgrade kind, with fields named after the members of CarUpgradeType.
 */
#pragma warning disable 169
#pragma warning disable 649
#pragma warning disable 162

public struct CarUpgrade
{
	public int Engine;
	public int GearBox;
	public int Tire;
	public int Brake;
	public int Hardness;
	public int Lightening;
	public int GeneralTuning;
	public int N2OAverage;
	public int N2OEfficiency;
	public int N2OCapacity;
	public int N2OPower;
}
