// Stand-in types of the native CAD program's bridge; filled by the Eagle import and bridge work.
namespace NativeBridge { }
