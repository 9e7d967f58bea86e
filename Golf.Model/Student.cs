/*
 * Describes a student profile, including balance targets and a handedness flag. FullName joins the
 * first and last names with a space and trims the result, so a null first name with last name
 * "Smith" gives "Smith".
 */
using System.Collections.Generic;

namespace Golf.Model
{
    public class Student
    {
        /// <summary>
        /// "Guest"
        /// </summary>
        public const string GUEST = "Guest";
        public string Id { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public List<BalanceTarget> BalanceTargets { get; set; }
        public string FullName => (FirstName + " " + LastName).Trim();
        public int Height { get; set; }
        public int Weight { get; set; }
        public string Team { get; set; }
        public string Age { get; set; }
        public bool IsLeft { get; set; }
    }
}
