/*
 * Declares an empty DataBase class with only a parameterless constructor.
 */
namespace CalviTec.Devices.DataBase {
    class DataBase {
        public DataBase() {
        }
    }
}
