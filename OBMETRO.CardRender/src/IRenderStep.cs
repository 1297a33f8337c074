/// <summary>
/// One unit of rendering work, run by calling Execute with no arguments.
/// </summary>
interface IRenderStep
{
    void Execute();
}
