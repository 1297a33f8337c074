using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

public delegate void SimpleNotifier();

public delegate void ResetNotifier();

public delegate void RecordEventHandler(object sender, MessageOptions args);

public delegate void ValueEventHandler(object sender, e args);

public delegate void StatusEventHandler(object sender, s args);

[ComImport]
[Guid("332C4425-26CB-11D0-B483-00C04FD90119")]
[TypeIdentifier]
public interface INativeNavigator : u
{
	/// <summary>
	/// Fills 63 vtable slots so Navigate lands on its native slot. Member order must not change.
	/// </summary>
	[SpecialName]
	void _VtblGap1_63();

	[MethodImpl(MethodImplOptions.InternalCall)]
	[DispId(1065)]
	bool Navigate([In][MarshalAs(UnmanagedType.BStr)] string bstrUrl, [In][Optional] bool varTrustedSource, [In][Optional][MarshalAs(UnmanagedType.Struct)] object varPostData);
}
