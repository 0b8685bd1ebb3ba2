/*
 * Keeps the signed-in user and their security questions in a local SQLite database. The
 * constructor opens the connection and makes sure both tables exist. Each save method empties its
 * table and then inserts the new row, so the matching getter returns the most recently saved item,
 * or null when nothing is stored. The clear methods delete stored rows one at a time. Failures
 * from SQLite are rethrown to the caller.
 */
using SQLite;
using System;
using System.Linq;
using SydeVex.Models;
using Xamarin.Forms;

namespace SydeVex.Data
{
    public class Database
    {
        // Create configs for database
        private readonly SQLiteConnection database;

        public Database(string dbPath)
        {
            //Instantiate database and create table
            database = new SQLiteConnection(dbPath, true);
            // CreateTable only creates a table that does not exist yet, so opening an existing
            // file keeps the rows already saved.
            database.CreateTable<SaveLoginResponse>();
            database.CreateTable<SecurityQuestionsSaved>();
        }

        #region LoginActivities

        // Get active logged in user
        public SaveLoginResponse GetLoginUser()
        {
            // Returns null when no user has been saved or the table has been cleared.
            return database.Table<SaveLoginResponse>().FirstOrDefault();
        }

        // Save logged in user
        public int SaveLoggedUser(SaveLoginResponse objLoggedUser)
        {
            int result = 0;

            // If the insert throws after DeleteAll, the table is left empty, so GetLoginUser then
            // returns null.
            try
            {
                //remove previously active user
                database.DeleteAll<SaveLoginResponse>();

                //insert new active local user
                result = database.Insert(objLoggedUser);
            }
            catch (Exception)
            {
                result = 0;
                // Rethrowing means a caller sees the exception and never gets the 0 set just
                // above.
                throw;
            }

            // Insert returns the number of rows added, so a successful save gives 1.
            return result;
        }

        // Remove log user from local storage
     
        public int ClearLoginDetails()
        {
            int result = 0;

            try
            {
                var existingUser = database.Table<SaveLoginResponse>().ToList();

                foreach (SaveLoginResponse item in existingUser)
                {
                    // Each pass overwrites result, so the method returns the last Delete's count:
                    // 1 when at least one row existed, 0 for an empty table.
                    result = database.Delete(item);
                }

            }
            catch (Exception)
            {
                result = 0;
                throw;
            }

            return result;
        }

        #endregion

        #region SecurityQuestionsActivities

        // Get Security Questions
        public SecurityQuestionsSaved GetSecurityQuestionAnswer()
        {
            return database.Table<SecurityQuestionsSaved>().FirstOrDefault();
        }

        // Add Security Questions
        public int SaveSecurityQuestionAnswer(SecurityQuestionsSaved objSecurityQuestions)
        {
            int result = 0;

            try
            {
                //remove previously saved security questions
                database.DeleteAll<SecurityQuestionsSaved>();

                //insert new security questions
                result = database.Insert(objSecurityQuestions);
            }
            catch (Exception)
            {
                result = 0;
                throw;
            }

            return result;
        }

        //Delete Security Question
        public int ClearSecurityQuestionDetails()
        {
            int result = 0;

            try
            {
                var existingAnswers = database.Table<SecurityQuestionsSaved>().ToList();

                foreach (SecurityQuestionsSaved item in existingAnswers)
                {
                    // As with the login rows, only the count from the final delete is returned.
                    result = database.Delete(item);
                }

            }
            catch (Exception)
            {
                result = 0;
                throw;
            }

            return result;
        }
        #endregion
    }
}
