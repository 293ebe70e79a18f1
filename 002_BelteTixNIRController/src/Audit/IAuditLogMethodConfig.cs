using BelteTix.NIR.Core.Logs;
using System.Reflection;

namespace BelteTix.NIR.Controller.Audit
{
	/// <summary>
	/// A type containing the information necessary to make an audit log entry. Instances
	/// contain information about a specific method on a specific type that has been configured
	/// for audit logging.
	/// </summary>
	public interface IAuditLogMethodConfig
	{
		/// <summary>
		/// The intercepted method that this configuration applies to.
		/// </summary>
		MethodInfo Method { get; }

		/// <summary>
		/// The index of the method argument to use as the audit log entry value.
		/// This is primarily used for setters. 
		/// </summary>
		int ArgIndex { get; }

		/// <summary>
		/// The log classification of the audit entry.
		/// </summary>
		LogClassification LogClassification { get; }

		/// <summary>
		/// The method type of the accessor (Read or Write).
		/// </summary>
		AccessorMethod AccessorMethod { get; }

		/// <summary>
		/// The name of the property to be included in the audit log entry.
		/// </summary>
		string PropertyName { get; }

		/// <summary>
		/// The index of the property, if it is an indexed property (arrays)
		/// </summary>
		int ArrayIndex { get; }
		
		/// <summary>
		/// The type of object on which to write an audit log entry.
		/// </summary>
		AuditObjectType AuditType { get; }

		/// <summary>
		/// Triggers a check to make sure that any changes made to the object are logged accordingly
		/// </summary>
		void CheckForDiff(object[] invocationArgs, object oldValue, object newValue);
    }

    /// <summary>
    /// An enumeration of the method types that may require audit log entries.
    /// It is expected that the general get/set operations will be the only methods
    /// configured for auditing, in which both will log a value change using the values
    /// before and after the change (for setters).
    /// </summary>
    public enum AccessorMethod
	{
		/// <summary>
		/// Any read-only operation.
		/// </summary>
		Read,

		/// <summary>
		/// Any operation which writes a value to the controller.
		/// </summary>
		Write
	}

	/// <summary>
	/// An enumeration of domain object types that may require audit log entries.
	/// </summary>
	public enum AuditObjectType
	{
		/// <summary>
		/// System variables.
		/// </summary>
		SysVariables = 0,

		/// <summary>
		/// Product data.
		/// </summary>
		Product = 1,

		/// <summary>
		/// Optional label 1 settings.
		/// </summary>
		OptionalLabels1 = 2,

		/// <summary>
		/// Optional label 2 settings.
		/// </summary>
		OptionalLabels2 = 3,

		/// <summary>
		/// Optional label 3 settings.
		/// </summary>
		OptionalLabels3 = 4,

		/// <summary>
		/// Auto shift settings.
		/// </summary>
		AutoShift = 5,

		/// <summary>
		/// IP configuration.
		/// </summary>
		IpConfig = 6,

		/// <summary>
		/// Controller date/time
		/// </summary>
		Clock = 7,

		/// <summary>
		/// Alarms
		/// </summary>
		Alarms = 8,

		/// <summary>
		/// Live sensor readings
		/// </summary>
		LiveReadings = 9,
	}
}
