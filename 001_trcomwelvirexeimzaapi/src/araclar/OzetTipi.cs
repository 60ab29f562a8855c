namespace tr.com.welvirex.eimza.api.araclar
{
}
