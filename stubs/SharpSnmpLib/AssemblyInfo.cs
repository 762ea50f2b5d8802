// The printer stand-in (stubs/SnmpPrinter) answers with the same BER code.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("SnmpPrinter")]
