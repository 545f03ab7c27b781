/*
 * Stand-in for Apcall.dll, the library of the charger hardware's driver. It is not the driver and
 * switches no port: it lets ON/OFF Charge 2 run where no charger driver is installed.
 *
 * It reports two fast-charging ports (physical ports 0 and 1), keeps the on/off mode that the
 * program sets for each (both start on), and takes the device attached to each port from the
 * environment: APCALL_PORT1 and APCALL_PORT2, as hex vendor:product (for example 18d1:4ee7).
 * Unset means nothing attached (ids 0).
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#ifdef _WIN32
#include <windows.h>
#define APCALL_EXPORT __declspec(dllexport)
#else
typedef int32_t BOOL;
#define WINAPI
#define APCALL_EXPORT
#endif

#define PORT_COUNT 2

/* Field for field as CHARGERINFO in MainWindow.xaml.cs: sequential, natural alignment. */
typedef struct
{
    uint32_t fastchargeportnum;
    uint16_t portmap[4];
    uint8_t portset[4];
    uint8_t portphysic[4];
    uint8_t portRMH[4];
    uint16_t garbage[4];
    uint16_t idVendor[4];
    uint16_t idProduct[4];
    uint16_t gpio_number[4];
    uint16_t gpio_base[4];
    uint16_t gpio_source[4];
    uint8_t gpio_mode[4];
    uint8_t hubport[4];
} CHARGERINFO;

static uint8_t port_mode[PORT_COUNT] = { 1, 1 };

static void read_attached_device(const char *name, uint16_t *vendor, uint16_t *product)
{
    const char *value = getenv(name);
    unsigned int vendor_id = 0;
    unsigned int product_id = 0;

    if (value != NULL)
    {
        sscanf(value, "%x:%x", &vendor_id, &product_id);
    }
    *vendor = (uint16_t)vendor_id;
    *product = (uint16_t)product_id;
}

APCALL_EXPORT BOOL WINAPI Apcall_Function0_Get_ChargerPort_Info(CHARGERINFO *data)
{
    static const char *const device_variables[PORT_COUNT] = { "APCALL_PORT1", "APCALL_PORT2" };
    uint32_t i;

    memset(data, 0, sizeof *data);
    data->fastchargeportnum = PORT_COUNT;
    for (i = 0; i < PORT_COUNT; i++)
    {
        data->portphysic[i] = (uint8_t)i;
        data->gpio_mode[i] = port_mode[i];
        read_attached_device(device_variables[i], &data->idVendor[i], &data->idProduct[i]);
    }
    return 1;
}

APCALL_EXPORT BOOL WINAPI Apcall_Function1_Set_ChargerPort_Mode(CHARGERINFO *data)
{
    uint32_t i;

    for (i = 0; i < PORT_COUNT && i < data->fastchargeportnum; i++)
    {
        port_mode[i] = data->gpio_mode[i];
    }
    return 1;
}
