/// <summary>
/// result of a database access check
/// </summary>
public enum ResultCode
{
    Success,
    Failed,
    PromptRequired
}
