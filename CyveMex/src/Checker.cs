/*
 * Declares an abstract base class with nine string-returning methods that share one signature: an
 * attempt, an answer and an error level, all passed as strings, with no shared state or default
 * behaviour.
 */
using System;
 
namespace CyveMex{
    /// <summary>
    /// Any concrete subclass must override all nine methods, since none has a body here.
    /// </summary>
    public abstract class Checker
    {
        /// <summary>
        /// The error level arrives as text, so any parsing or range checking of it is up to each
        /// override.
        /// </summary>
        public abstract String Check(String attempt, String answer, String errLevel);
        public abstract String Check2(String attempt, String answer, String errLevel);
        public abstract String Check3(String attempt, String answer, String errLevel);
        public abstract String Check4(String attempt, String answer, String errLevel);
        public abstract String Check5(String attempt, String answer, String errLevel);
        public abstract String Check6(String attempt, String answer, String errLevel);
        public abstract String Check7(String attempt, String answer, String errLevel);
        public abstract String Check8(String attempt, String answer, String errLevel);
        public abstract String Check9(String attempt, String answer, String errLevel);
    }
}
