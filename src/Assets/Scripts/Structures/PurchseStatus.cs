namespace Structures {
    //статус вещи (сохраняется числом в stuffConfig): в магазине, только в меню, размещена, куплена (лежит в футере), продаётся
    public enum PurchseStatus { available, menuOnly, placed, purchased, selling }
}
