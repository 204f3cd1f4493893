using LOGGER;
using FGLOBAL;
using FKERNEL;
using FSPACE;

namespace FENGINE
{
}
