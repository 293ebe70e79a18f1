/*
 * The per-property settings the adapters read. ElementByteSize picks the width, ElementCount,
 * ArrayStartIndex and ArrayLength shape arrays, and Scale divides on read.
 */
using System;
using BelteTix.NIR.Controller.Adapters;

namespace BelteTix.NIR.Controller
{
	public interface IPropertyConfiguration
	{
		void SetValue(object targetObject, object value);

		object GetValue(object targetObject);

		int ElementByteSize { get; set; }

		int ArrayLength { get; set; }

		Type Type { get; }

		string PropertyName { get; }

		int SourceIndex { get; set; }

		/// <summary>
		/// Zero means no scaling in both directions.
		/// </summary>
		int Scale { get; set; }

		int Skip { get; set; }

		int ArrayStartIndex { get; set; }

		int ElementCount { get; set; }

		int Subtract { get; set; }

		Type ArrayElementType { get; set; }

		AdapterBase Adapter { get; set; }

		IClassConfiguration ClassConfiguration { get; set; }
	}
}
