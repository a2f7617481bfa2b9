/*
 * Declares begin/end calls for arrays and objects, plus name writes and string-value writes.
 */
namespace Json.Writing {
	public interface IJsonWriter {
		void WriteBeginArray();
		void WriteBeginObject();
		void WriteEndArray();
		void WriteEndObject();
		void WriteName(string name);
		void WriteValue(string value);
	}
}
