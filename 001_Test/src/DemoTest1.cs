/*
 * Implements ITest with a test that always returns true, plus a Main that only prints a pass
 * message.
 */
using System;

namespace Test
{
    public class DemoTest1 : ITest
    {
        public bool test()
        {
            return true;
        }
        static void Main(string[] args)
        {
            Console.Write("\n  DemoTest1 passed\n\n");
        }
    }
}
