/// <summary>
/// Where a curve bound comes from: the consideration's own default (the default choice) or the
/// constant stored in the curve parameter data.
/// </summary>
public enum ParameterValueTypes
{
	UseConsiderationDefault,
	ConstantValue
}
