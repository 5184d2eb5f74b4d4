/// <summary>
/// Handler delegate receiving a UIReflectType value for reflect events.
/// </summary>
public delegate void ReflectEventHandler(UIReflectType _ReflectType);
