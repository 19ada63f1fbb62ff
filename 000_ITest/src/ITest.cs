namespace Test
{
    /// <summary>
    /// A test the harness can run: test() returns true when it passes.
    /// </summary>
    public interface ITest
    {
        bool test();
    }
}
