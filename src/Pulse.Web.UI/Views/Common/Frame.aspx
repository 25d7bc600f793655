<%@ Page Language="C#" Inherits="System.Web.Mvc.ViewPage" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>Pulse</title>
    <link rel="stylesheet" type="text/css" href="<%= Url.Content("~/common/sitecss") %>" />
    <script type="text/javascript">var pulse = { ui: {} };</script>
    <script type="text/javascript" src="<%= Url.Content("~/common/resources") %>"></script>
</head>
<body>
    <div id="header"><a href="<%= Url.Content("~/") %>">Pulse</a></div>
    <div id="content"></div>
    <div id="chat" style="display: none"><ul id="chat-messages"></ul><form id="chat-form"><input name="data" /></form></div>

    <script type="text/javascript">
    (function () {
        var appRoot = '<%= Url.Content("~/") %>';
        var content = document.getElementById('content');
        var current = '';  // path?query of the page shown in #content
        var seq = 0;       // only the latest request may fill #content

        // Adds ajax=true to a url unless it is already there.
        function withAjax(url) {
            if (/[?&]ajax=true(&|$)/.test(url)) return url;
            return url + (url.indexOf('?') < 0 ? '?' : '&') + 'ajax=true';
        }

        // Puts html into #content and runs its inline <script> elements.
        function show(html) {
            content.innerHTML = html;
            var scripts = Array.prototype.slice.call(content.getElementsByTagName('script'));
            for (var i = 0; i < scripts.length; i++) {
                var old = scripts[i], s = document.createElement('script');
                for (var j = 0; j < old.attributes.length; j++)
                    s.setAttribute(old.attributes[j].name, old.attributes[j].value);
                s.async = false;
                s.text = old.text;
                old.parentNode.replaceChild(s, old);
            }
        }

        // Sends a request and calls done(xhr) if it is still the latest one.
        function send(method, url, body, done) {
            var id = ++seq, xhr = new XMLHttpRequest();
            xhr.open(method, url);
            xhr.setRequestHeader('X-Requested-With', 'XMLHttpRequest');
            xhr.onreadystatechange = function () {
                if (xhr.readyState === 4 && id === seq) done(xhr);
            };
            xhr.send(body);
        }

        // Shows a response in #content according to its status.
        function handle(xhr) {
            var status = xhr.status;
            if (status >= 200 && status < 300) show(xhr.responseText);
            else if (status === 401) window.top.location = appRoot + 'Login';
            else if (status === 403) content.innerHTML = '<h1>Forbidden</h1>';
            else if (status === 304) { /* keep the current content */ }
            else if ((status === 404 || status >= 500) && current.indexOf('E/404') !== 0) load('E/404');
        }

        function load(path) {
            current = path;
            send('GET', withAjax(appRoot + path), null, handle);
        }

        // Reads location.hash and loads the page it names.
        function route() {
            var hash = location.hash, path = '';
            if (hash.indexOf('#!') === 0) {
                path = hash.substring(2).replace(/^\/+/, '')
                    .replace(/([?&])ajax=true(&|$)/, function (m, before, after) { return after ? before : ''; });
            }
            if (path) {
                load(path);
            } else {
                send('GET', appRoot + 'streams/start?ajax=true', null, function (xhr) {
                    var start = xhr.responseText.trim().replace(/^\/+/, '');
                    if (xhr.status === 200 && start && start.charAt(0) !== '<') location.hash = '#!' + start;
                    else handle(xhr);
                });
            }
        }

        // Links and forms that must not be loaded into #content.
        function excluded(url) {
            var u = url.toLowerCase(), path = u.split(/[?#]/)[0];
            return /\/embed(?!security)/.test(u) || /rss$/.test(path) || path.indexOf('export') >= 0 ||
                u.indexOf('/services/') >= 0 || u.indexOf('mode=embed') >= 0;
        }

        document.addEventListener('click', function (e) {
            if (e.defaultPrevented || e.button !== 0 || e.ctrlKey || e.metaKey || e.shiftKey) return;
            var a = e.target.closest ? e.target.closest('a[href]') : null;
            if (!a || a.protocol !== location.protocol || a.host !== location.host) return;
            if (a.pathname.indexOf(appRoot) !== 0) return;
            var path = a.pathname.substring(appRoot.length) + a.search;
            if (!/^(streams|settings|reports|search|error|developers)(\/|\?|$)/i.test(path) || excluded(a.href)) return;
            e.preventDefault();
            if (location.hash === '#!' + path) route();
            else location.hash = '#!' + path;
        });

        document.addEventListener('submit', function (e) {
            var form = e.target;
            if (!content.contains(form) || form.target) return;
            // A relative action is relative to the page shown in #content, not to the shell.
            var url = new URL(form.getAttribute('action') || '', location.origin + appRoot + current).href;
            if (excluded(url)) return;
            e.preventDefault();
            var method = (form.getAttribute('method') || 'GET').toUpperCase();
            var data = new FormData(form, e.submitter);
            if (method === 'GET') send('GET', withAjax(url.split('?')[0] + '?' + new URLSearchParams(data)), null, handle);
            else send(method, withAjax(url), data, handle);
        });

        window.addEventListener('hashchange', route);
        route();

        // Chat (chat/, PulseConnection): shows in #chat what the other signed-in users send, sends #chat-form's text.
        var chat = { form: document.getElementById('chat-form'), list: document.getElementById('chat-messages') };
        function chatGet(url, done) {
            var xhr = new XMLHttpRequest();
            xhr.open('GET', appRoot + url);
            xhr.onreadystatechange = function () {
                if (xhr.readyState === 4 && xhr.status === 200) done(JSON.parse(xhr.responseText));
            };
            xhr.send();
        }
        function poll() {
            chatGet('chat/poll?connectionId=' + chat.connectionId + '&messageId=' + chat.messageId, function (r) {
                chat.messageId = r.MessageId;
                r.Messages.forEach(function (m) {
                    var li = document.createElement('li');
                    li.textContent = m.From + ': ' + m.Data;
                    chat.list.appendChild(li);
                });
                poll();
            });
        }
        chatGet('chat/negotiate', function (r) {
            chat.connectionId = r.ConnectionId;
            chat.messageId = r.MessageId;
            document.getElementById('chat').style.display = '';
            poll();
        });
        chat.form.addEventListener('submit', function (e) {
            e.preventDefault();
            var xhr = new XMLHttpRequest();
            xhr.open('POST', appRoot + 'chat/send?connectionId=' + chat.connectionId);
            xhr.setRequestHeader('Content-Type', 'application/x-www-form-urlencoded');
            xhr.send('data=' + encodeURIComponent(chat.form.data.value));
            chat.form.data.value = '';
        });
    })();
    </script>
</body>
</html>
