/*
 * Stores students in the "students" collection of shared storage, through a BaseRepository and the
 * student mapper. Every lookup maps the whole collection, and each save or delete writes the
 * storage.
 */
using System.Collections.Generic;
using System.Linq;
using Golf.Model;
using Golf.Repo.Core;
using MongoDB.Bson;

namespace Golf.Repo.Students
{
    internal class StudentRepository: IStudentRepository
    {
        public const string TAG = "students";

        private readonly StudentMapper _mapper;

        private readonly BaseRepository _repo;

        public StudentRepository(IStorage storage, StudentMapper mapper)
        {
            _repo = new BaseRepository(storage, TAG);
            _mapper = mapper;
        }

        public Student Get(System.Func<Student, bool> func)
        {
           // Maps every stored student before filtering, and returns null when none matches.
           return  Load().FirstOrDefault(func);
        }

        public IList<Student> Load()
        {
            return _repo.GetList().Select(x => _mapper.ToDm((BsonDocument)x)).ToList();
        }

        public void Save(Student student)
        {
            // A student without an id first gets a new element, whose returned id is set on the
            // student, so later saves of the same object reuse that id.
            if (student.Id == null)
            {
                student.Id = _repo.InsertElement();
            }

            var doc = _repo.FindById(student.Id);
            _mapper.ToPm(student, doc);

            _repo.Save();
        }

        public void Delete(Student student)
        {          
            // A student that was never saved has no id and is ignored.
            if (student.Id != null)
            {
                _repo.DeleteById(student.Id);
                _repo.Save();
            }
        }
    }
}
