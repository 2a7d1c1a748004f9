/*
 * Business error with message "{name} does not exist", which Program answers with 404.
 */
using Volo.Abp;

namespace QuaviNia.XTime.ScheduledTask.Exceptions;

public class DataNotExistsErrorException : BusinessException
{
    public DataNotExistsErrorException(string name) : base(message: $"{name} does not exist")
    {
    }
}
