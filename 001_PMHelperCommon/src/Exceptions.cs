using System;





namespace PMHelperCommon

{
    /// <summary>

    /// All exceptions should be derived from this class.

    /// </summary>

    public class PMException : ApplicationException

    {

        /// <summary>

        /// Class constructor for throwing new exceptions

        /// without an inner exception.

        /// </summary>

        public PMException()

            : base()

        {

        }



        /// <summary>

        /// Class constructor for rethrowing an exception

        /// with the underlying inner exception.

        /// </summary>

        /// <param name="msg">Message describing the reasons for the

        /// exception.</param>

        /// <param name="ex">The inner exception.</param>

        public PMException(string msg, Exception ex)

            : base(msg, ex)

        {

        }

    }



    

    /// <summary>

    /// Thrown when certain file access errors occur.

    /// </summary>

    public class FileAccessException : PMException

    {

        /// <summary>

        /// Class constructor for throwing new exceptions

        /// without an inner exception.

        /// </summary>

        public FileAccessException()

            : base()

        {

        }



        /// <summary>

        /// Class constructor for rethrowing an exception

        /// with the underlying inner exception.

        /// </summary>

        /// <param name="msg">Message describing the reasons for the

        /// exception.</param>

        /// <param name="ex">The inner exception.</param>

        public FileAccessException(string msg, Exception ex)

            : base(msg, ex)

        {

        }

    }



    /// <summary>

    /// Thrown when a file destroyed exception occurs.

    /// </summary>

    public class FileDestroyedException : PMException

    {

        /// <summary>

        /// Class constructor for throwing new exceptions

        /// without an inner exception.

        /// </summary>

        public FileDestroyedException()

            : base()

        {

        }



        /// <summary>

        /// Class constructor for rethrowing an exception

        /// with the underlying inner exception.

        /// </summary>

        /// <param name="msg">Message describing the reasons for the

        /// exception.</param>

        /// <param name="ex">The inner exception.</param>

        public FileDestroyedException(string msg, Exception ex)

            : base(msg, ex)

        {

        }

    }

}
