/// <summary>
/// What a curve returns for a value outside its min and max. UseCurveValue (the default) runs the
/// curve as for any other value.
/// </summary>
public enum ParamterOutOfRangeHandling
{
	UseCurveValue,
	AlwaysZero,
	AlwaysOne
}
