namespace BOSSDashboard.ServiceModel.Model
{
    /// <summary>
    /// Results of EmployeeService calls that no screen reads yet.
    /// </summary>
    public class Operator
    {
    }

    public class OperatorData
    {
    }

    public class Stock
    {
    }
}
