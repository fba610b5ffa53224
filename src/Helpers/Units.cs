/*
 * Defines current, power and voltage units ordered by prefix, from nano up to exa.
 */
namespace TcIoTCommunicator.Helpers;

public enum CurrentUnit
{
    nA,
    μA,
    mA,
    A,
    kA,
    MA,
    GA,
    TA,
    PA,
    EA,
}

public enum PowerUnit
{
    nW,
    μW,
    mW,
    W,
    kW,
    MW,
    GW,
    TW,
    PW,
    EW
}

public enum VoltageUnit
{
    nV,
    μV,
    mV,
    V,
    kV,
    MV,
    GV,
    TV,
    PV,
    EV,
}
