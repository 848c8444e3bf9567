# Stand-in: a Modbus TCP device (the HI DIO605 board of 023, the Saturno GPIO of 030) on Debian's pymodbus server.
# usage: python3 server.py PORT [co:ADDR=V[,V...]] [hr:ADDR=V[,V...]] ...  (addresses as sent, no +1)
# Prints "ready" once listening on 127.0.0.1, then "co ADDR V" / "hr ADDR V" for every value a client writes.
import asyncio
import sys

from pymodbus.datastore import ModbusSequentialDataBlock, ModbusServerContext, ModbusSlaveContext
from pymodbus.server import StartAsyncTcpServer


class Block(ModbusSequentialDataBlock):
    def __init__(self, kind):
        super().__init__(0, [0] * 65536)
        self.kind = kind

    def setValues(self, address, values, write=True):
        super().setValues(address, values)
        if write:
            for i, value in enumerate(values if isinstance(values, list) else [values]):
                print(self.kind, address + i, int(value), flush=True)


async def main():
    blocks = {"co": Block("co"), "hr": Block("hr")}
    for arg in sys.argv[2:]:
        kind, rest = arg.split(":")
        address, values = rest.split("=")
        blocks[kind].setValues(int(address), [int(v) for v in values.split(",")], write=False)
    context = ModbusServerContext(slaves=ModbusSlaveContext(co=blocks["co"], hr=blocks["hr"], zero_mode=True), single=True)
    server = await StartAsyncTcpServer(context=context, address=("127.0.0.1", int(sys.argv[1])), defer_start=True)
    print("ready", flush=True)
    await server.serve_forever()


asyncio.run(main())
