/// <summary>
/// Entry point that hands control straight to _SmallBasicProgram._Main.
/// </summary>
static class Program
{
    static void Main()
    {
        _SmallBasicProgram._Main();
    }
}
