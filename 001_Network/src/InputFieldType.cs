/// <summary>
/// Input field kinds with fixed values: text field, yes/no question and rate field.
/// </summary>
internal enum InputFieldType
{
	TextField = 0,
	YesNoQuestion = 1,
	RateField = 2,
}
