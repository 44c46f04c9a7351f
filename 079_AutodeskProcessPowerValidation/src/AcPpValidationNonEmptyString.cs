/*
 * Wraps one string that starts empty and can only be set through SetValue to a non-empty value.
 * While it is still empty, GetValue returns "Type.Name.GetValue.Empty", built from the container's
 * runtime type name and the given name.
 */
using System;

namespace Autodesk.ProcessPower.Validation
{
	public sealed class AcPpValidationNonEmptyString
	{
		public String value = String.Empty;

		public String GetValue(Object container, String name)
		{
			if (value.Length > 0)
			{
				return value;

			}
			else
			{
				return String.Format("{0}.{1}.GetValue.Empty", container.GetType().Name, name);

			}

		}

		public void SetValue(Object container, String name, String value)
		{
			if (String.IsNullOrEmpty(value))
			{
				throw new ArgumentException(String.Format("{0}.{1}.SetValue.NullOrEmptyString", container.GetType().Name, name));

			}

			this.value = value;

		}

	}

}
