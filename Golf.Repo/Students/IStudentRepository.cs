/*
 * Loads, saves and deletes Student records, and finds one student with a caller-supplied
 * predicate.
 */
using Golf.Model;
using System;
using System.Collections.Generic;

namespace Golf.Repo.Students
{
    public interface IStudentRepository
    {
        Student Get(Func<Student, bool> func);
        IList<Student> Load();
        void Save(Student student);
        void Delete(Student student);
    }
}
