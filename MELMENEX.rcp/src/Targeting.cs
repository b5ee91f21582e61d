namespace MELMENEX.rcp.Targeting
{
	/// <summary>
	/// The panels by product type and sub type; each value is the device code that
	/// PlugInData.MappingToCode gives the order number.
	/// </summary>
	public enum ProductTypeAndSubType
	{
		P6136_30M = 1,
		P6136_100M = 2,
		P6136_100C = 3,
		P6936_30M = 4,
		P6936_100M = 5,
		P6936_100C = 6,
		P6136_30M_101 = 7,
		P6136_100M_101 = 8,
		P6136_100C_101 = 9,
		P6936_30M_101 = 10,
		P6936_100M_101 = 11,
		P6936_100C_101 = 12,
		P6136_30M_102 = 13,
		P6136_100M_102 = 14,
		P6136_100C_102 = 15,
		P6936_30M_102 = 16,
		P6936_100M_102 = 17,
		P6936_100C_102 = 18
	}
}
