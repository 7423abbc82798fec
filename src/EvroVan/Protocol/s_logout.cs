/*
 * Protobuf message class for the logout request, with no declared fields, built on the
 * Google.Protobuf runtime. Its only state is _unknownFields, which collects any fields found when
 * parsing, so equality, hashing, size, writing, cloning and merging all act on that set alone.
 * Parser creates empty instances and fills them through MergeFrom(CodedInputStream).
 * ProtocolSender creates a new instance and calls ToByteArray, which uses CalculateSize and
 * WriteTo. Descriptor links the class to the reflection data of the file it belongs to.
 */
#pragma warning disable 1591, 0612, 0618, 3021

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
// @@protoc_insertion_point(imports)

namespace EvroVan.Protocol {

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Runtime.CompilerServices.CompilerGenerated]
  public sealed class s_logout : pb::IMessage<s_logout> {
    /// <summary>
    /// The factory gives the shared parser a new empty instance to fill for each parse.
    /// </summary>
    private static readonly pb::MessageParser<s_logout> _parser = new pb::MessageParser<s_logout>(() => new s_logout());
    /// <summary>
    /// The set stays null until an unknown field is read or merged; every member below checks for
    /// null before using it.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGenerated]
    public s_logout() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGenerated]
    public s_logout(s_logout other) : this() {
      // The copy constructor clones the unknown-field set, so the new instance does not share it
      // with the source.
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGenerated]
    public static pb::MessageParser<s_logout> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGenerated]
    public static pbr::MessageDescriptor Descriptor {
      // The index picks this message's position among the file's message types and must stay
      // consistent with that reflection data.
      get { return global::EvroVan.Protocol.GameReflection.Descriptor.MessageTypes[17]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGenerated]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGenerated]
    public s_logout Clone() {
      return new s_logout(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGenerated]
    public override bool Equals(object other) {
      return Equals(other as s_logout);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGenerated]
    public bool Equals(s_logout other) {
      // Null is never equal; the same reference is equal without comparing fields.
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // With no declared fields, two messages are equal when their unknown-field sets are equal,
      // including both being null.
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGenerated]
    public override int GetHashCode() {
      // The hash starts at 1 and changes only when unknown fields exist, so two empty messages
      // hash alike, consistent with Equals.
      int hash = 1;
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGenerated]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGenerated]
    public void WriteTo(pb::CodedOutputStream output) {
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGenerated]
    public int CalculateSize() {
      // Size stays 0 when nothing unknown was parsed, which is why an empty message writes no
      // bytes.
      int size = 0;
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGenerated]
    public void MergeFrom(s_logout other) {
      // Merging null is a no-op; otherwise the other message's unknown fields are added to this
      // one's.
      if (other == null) {
        return;
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGenerated]
    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      // ReadTag returns 0 at the end of input, which ends the loop.
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          default:
            // Every tag falls to default, so each field is kept as an unknown field and written
            // back out by WriteTo.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
        }
      }
    }

  }

}
