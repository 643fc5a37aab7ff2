/*
 * Four exception types with only parameterless constructors; the type alone tells a catcher which
 * stage failed, since no message or inner exception is carried.
 */
using System;

namespace Setup
{
    public class VersionException : Exception
    {
        public VersionException()
        {
        }

    }

    public class ProcessException : Exception
    {
        public ProcessException()
        { 
        }
    }

    public class InstallException : Exception
    {
        public InstallException()
        { 
        }

    }

    public class ServiceException : Exception
    {
        public ServiceException()
        { 
        }

    }


}
