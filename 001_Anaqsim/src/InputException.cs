using System;

namespace Anaqsim
{
    /// <summary>An error in the model input, with the table and row label it was found in.</summary>
    public class InputException : Exception
    {
        public InputException(string message) : base(message) { }
    }
}
