namespace Structures {
    //с чем работает редактор домашней локации: здание (и декор) или тайл/куст
    public enum StuffType { building, tile }
}
