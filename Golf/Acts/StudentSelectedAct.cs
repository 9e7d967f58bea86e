/*
 * Act that announces the selected student; AppReducer stores the student in the state and the
 * student's id in the global config.
 */
using Golf.Bl.Acts;
using BrisaVo.App.Acts;

using Golf.Model;


namespace Golf.Acts
{

	internal struct StudentSelectedAct : IAct
	{
		public Student Student { get; }

		public string Code => Act.STUDENT_SELECTED;

		public StudentSelectedAct(Student student)
		{
			Student = student;
		}

		/// <summary>
		/// A null student prints only the code followed by a space.
		/// </summary>
		public override string ToString() => Code + " " + Student?.FullName;
	}
}
