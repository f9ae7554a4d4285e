-- The main script: LuaManager runs it after the scripts are loaded. C# events arrive in OnEvent,
-- socket packets in onSocket. The returned table goes to LUA_COMPLETE: field "1" is the number of
-- loading steps done so far (Lua loaded); the preload's three steps follow it on the loading bar.

function OnEvent(name, ...)
    if name == "START_LOGIN" then
        print("Lua: START_LOGIN, going to scene Main")
        SceneMgr.Instance:GotoScene("Main")
    else
        print("Lua event:", name, ...)
    end
end

function onSocket(cmd, data, socketName)
    print("Lua onSocket:", cmd, #data, socketName)
end

return { ["1"] = 1 }
