/*
 * Carries either data or an error message, flagged by Success.
 */
namespace HRMobileLib.Models;
public class ApiResult<T> where T : class
{
    public bool Success { get; set; }
    public T? Data { get; set; }
    public string? ErrorMessage { get; set; }
}
