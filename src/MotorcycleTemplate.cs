/*
 * Parses a shop motorcycle row. Name and quality take the first key of their columns, or null when
 * a column is empty, and attributeList keeps each listed upgrade row in column order.
 */
using System.Collections.Generic;

/// <summary>A motorcycle of the shop: how it is got, its prefab, its capacity and its upgrade levels.</summary>
public class MotorcycleTemplate : TemplateTable<MotorcycleTemplate>
{
	public StringTemplate name;
	public QualityTemplate quality;
	public int unlockLevel;
	public string getIAP;
	public int getGemPrice;
	public int getAdsTimes;
	public string prefabPath;
	public string icon;
	public bool enableTireTrace;
	public MotorCapacity capacity;
	public float capacityDuration;
	public List<MotorcycleAttributeTemplate> attributeList;

	protected override void Serialize(string[] values)
	{
		name = First(Refs(values[1], StringTemplate.Tem));
		quality = First(Refs(values[2], QualityTemplate.Tem));
		unlockLevel = Int(values[3]);
		getIAP = values[4];
		getGemPrice = Int(values[5]);
		getAdsTimes = Int(values[6]);
		prefabPath = values[7];
		icon = values[8];
		// bool.TryParse ignores case, so "TRUE" or "true" gives true, while "1" or "yes" gives
		// false.
		enableTireTrace = Bool(values[9]);
		// A word other than none, acc or fever fails to parse and leaves none.
		System.Enum.TryParse(values[10], out capacity);
		capacityDuration = Float(values[11]);
		attributeList = Refs(values[12], MotorcycleAttributeTemplate.Tem);
	}
}

public enum MotorCapacity
{
	none,
	acc,
	fever
}
