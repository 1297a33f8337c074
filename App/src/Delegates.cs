/// <summary>
/// Declares two parameterless notifier delegate types and an event handler type that carries
/// MessageOptions.
/// </summary>
public delegate void SimpleNotifier();

public delegate void ResetNotifier();

public delegate void RecordEventHandler(object sender, MessageOptions args);
