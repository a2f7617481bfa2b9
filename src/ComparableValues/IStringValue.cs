/*
 * Exposes a string Value, equatable and comparable with peers and plain strings.
 */
using System;
namespace ComparableValues {
	public interface IStringValue : ValueModel.IJsonValue, IEquatable<IStringValue>, IEquatable<string>, IComparable<IStringValue>, IComparable<string> {
		string Value { get; }
	}
}
