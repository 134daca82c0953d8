/// <summary>
/// base types of the state machines in AsyncStateMachines; nothing calls them
/// </summary>
internal abstract class ValueSourceBase<T>
{
}

internal interface IValueSource<T>
{
}

internal interface IStateFlags
{
}

internal interface IStateSink
{
}

internal interface IResultHolder
{
}
