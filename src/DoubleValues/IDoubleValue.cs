/*
 * Exposes a double Value that is comparable, equatable and formattable against peers and raw
 * doubles.
 */
using System;
namespace DoubleValues {
	public interface IDoubleValue : ValueModel.IJsonValue, IComparable<IDoubleValue>, IEquatable<IDoubleValue>, IComparable<double>, IEquatable<double>, IFormattable {
		double Value { get; }
	}
}
