/* Shared declarations of the native stand-in (stubs/ul): the structs that the device-info library
 * fills, laid out as the managed structs in 004_EvbeTix/src/GalsarenDaq.cs declare them (default
 * sequential layout, 4-byte int/float/enum, 1-byte bool, ANSI ByValTStr), and the simulated
 * devices. daqsim_sizeof gives their sizes; check-sizes.cs compares them with Marshal.SizeOf. */
#ifndef DAQSIM_H
#define DAQSIM_H

#include <stdint.h>

/* GalsarenDaq.ResourceInfo: 64 bytes, the block CopyUnmangedResourcesToManagedResources reads. */
typedef struct {
    int type, deviceID, mask, code;
    float upperLimit, lowerLimit;
    uint8_t compositeChannel, compositeTrigger, bitwiseConfigurable, extClock;
    char name[36];
} ResourceInfo;

/* The bool fields of GalsarenDaq.FunctionInfo, in its order. */
enum {
    F_EXTCLOCK, F_TRIGGER, F_BASIC_DIG_EDGE, F_BASIC_DIG_LEVEL, F_BASIC_ANA_EDGE,
    F_GATED_DIG_LEVEL, F_GATED_ANA_LEVEL, F_GATED_ANA_HYST, F_GATED_ANA_WINDOW, F_COMPOSITE_TRIG,
    F_PRETRIG, F_PACER, F_BURST, F_SIMULT, F_ROUTING, F_DATA_REVERSE, F_CHAN_PARITY, F_CONTIG_MEM,
    F_CHAN_QUEUE, F_SCALE_QUEUE, F_INDIVIDUAL_SCALE, F_DUTY_CYCLE, F_COUNT_UP, F_CONFIG_IS_DIFF,
    F_SINGLE_PT_CONCURRENT, F_SHARED_WITH_ANALOG, F_PROG_COUNTER_EDGE, F_AI_AND_TI_RANGES,
    F_HIRES_RATE, F_TEDS, F_QUEUE_CONTIGUOUS, F_SINGLE_ENDED, F_DIFFERENTIAL, F_INDIVIDUAL_CONFIG,
    F_BASIC_DIG_PATTERN, F_BASIC_ANA_SLOPE, F_COUNT
};

/* GalsarenDaq.FunctionInfo: 9 ints, 6 floats, 36 one-byte bools, an int. */
typedef struct {
    int numberOfChannels, numberOfRanges, maxCount, minBufferSize, packetSize;
    int config, extClockOnlyFlags, minOutputSampleCount, winBufAllocSize;
    float maxThroughput, maxHWPacedRate, minHWPacedRate, maxSWPacedRate, minSWPacedRate, baseClock;
    uint8_t flag[F_COUNT];
    int firstTcEnumValue;
} FunctionInfo;

/* GalsarenDaq.PortInfo and GalsarenDaq.CounterOutputClockInfo (three inline float[20]). */
typedef struct { int portNumber, startingBit; } PortInfo;
typedef struct { float coBaseClock[20], coMaxHWPacedRate[20], coMinHWPacedRate[20]; } CounterOutputClockInfo;

/* DaqDevInfoApi.DaqDeviceDescriptor (Pack = 1). */
#pragma pack(push, 1)
typedef struct {
    char ProductName[64];
    uint32_t ProductId, InterfaceType;
    char DeviceString[64], UniqueId[64];
    int64_t NUID;
    char Reserved[512];
} DaqDeviceDescriptor;
#pragma pack(pop)

#endif
