/*
 * Arrival or Leave, passed to the check-in/out service and to log queries.
 */
namespace CardScanner
{
    public enum EmployeeAction
    {
        Arrival,
        Leave
    }
}
