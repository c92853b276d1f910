namespace CardScanner
{
    /// <summary>
    /// Direction sent as Card.io to the clocking gateway: 0 arrival, 1 leave, as EmployeeAction.
    /// </summary>
    public enum IO
    {
        IN,
        OUT
    }
}
