/*
 * A copy of a student's identity and profile fields, without the balance targets, held by
 * SessionRecord.
 */
namespace Golf.Model
{
    public class StudentEm
    {
        public string Id { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string FullName => (FirstName + " " + LastName).Trim();

        public int Height { get; set; }
        public int Weight { get; set; }
        public string Team { get; set; }
        public string Age { get; set; }
        public bool IsLeft { get; set; }

        /// <summary>
        /// Copies each field once, so later changes to the student's properties do not reach this
        /// snapshot; BalanceTargets is not copied.
        /// </summary>
        public static StudentEm Create(Student student)
        {
            return new StudentEm
            {
                Id = student.Id,
                FirstName = student.FirstName,
                LastName = student.LastName,
                Team = student.Team,
                Height = student.Height,
                Weight = student.Weight,
                Age = student.Age,
                IsLeft = student.IsLeft
            };
        }
    }
}
